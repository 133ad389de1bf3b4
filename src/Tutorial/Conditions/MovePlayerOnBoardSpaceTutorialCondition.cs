/*
 * Tutorial condition data holding one integer board space value.
 */
namespace Assets.Scripts
{
    public class MovePlayerOnBoardSpaceTutorialCondition : TutorialCondition
    {
        public int Space { get; set; }
    }
}
