/*
 * News environment, dev (0) or prod (1).
 */
namespace Assets.Scripts.IngameNews
{
    public enum InGameNewsEnv
    {
        INGAMENEWSENV_DEV,
        INGAMENEWSENV_PROD
    }
}
