/*
 * Hand-input tutorial action that adds an integer card id to the inherited hand settings.
 */
namespace Assets.Scripts
{
    public class ShowHandInputOnCardInHandTutorialAction : ShowHandInputTutorialAction
    {
        public int CardId { get; set; }
    }
}
