/*
 * Hand-input tutorial action that adds a target SlotType to the inherited hand settings.
 */
namespace Assets.Scripts
{
    public class ShowHandInputOnSlotTutorialAction : ShowHandInputTutorialAction
    {
        public SlotType TargetSlot { get; set; }
    }
}
