/*
 * Abstract root of the tutorial conditions; its protected constructor lets only subclasses create
 * instances.
 */
namespace Assets.Scripts
{
    public abstract class TutorialCondition
    {
        protected TutorialCondition()
        {
        }
    }
}
