/*
 * Tutorial action data holding only an integer card id.
 */
namespace Assets.Scripts
{
    public class ZoomOnCardTutorialAction : TutorialAction
    {
        public int CardId { get; set; }
    }
}
