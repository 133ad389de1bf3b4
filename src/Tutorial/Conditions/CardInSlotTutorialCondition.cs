/*
 * Tutorial condition data combining a card id, a PlayerType and a SlotType.
 */
namespace Assets.Scripts
{
    public class CardInSlotTutorialCondition : TutorialCondition
    {
        public int CardId { get; set; }
        public PlayerType Player { get; set; }
        public SlotType Slot { get; set; }
    }
}
