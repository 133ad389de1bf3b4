/*
 * News scroll animation, circular (0) or zigzag (1).
 */
namespace Assets.Scripts.IngameNews
{
    public enum NewsScrollAnimationType
    {
        NEWSSCROLL_ANIMATE_CIRCULAR,
        NEWSSCROLL_ANIMATE_ZIGZAG
    }
}
