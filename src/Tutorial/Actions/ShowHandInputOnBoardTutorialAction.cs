/*
 * Hand-input tutorial action that adds integer From and To values to the inherited text, speed and
 * origin.
 */
namespace Assets.Scripts
{
    public class ShowHandInputOnBoardTutorialAction : ShowHandInputTutorialAction
    {
        public int From { get; set; }
        public int To { get; set; }
    }
}
