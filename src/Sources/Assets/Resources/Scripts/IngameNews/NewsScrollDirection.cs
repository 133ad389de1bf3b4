/*
 * News scroll direction, horizontal (0) or vertical (1).
 */
namespace Assets.Scripts.IngameNews
{
    public enum NewsScrollDirection
    {
        NEWSSCROLL_HORIZONTAL,
        NEWSSCROLL_VERTICAL
    }
}
