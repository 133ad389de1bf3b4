/*
 * Tutorial condition data holding an ActorType, not the PlayerType used by the card-in-slot
 * condition.
 */
namespace Assets.Scripts
{
    public class EndTurnTutorialCondition : TutorialCondition
    {
        public ActorType Player { get; set; }
    }
}
