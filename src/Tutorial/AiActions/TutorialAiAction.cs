/*
 * Abstract root of the AI tutorial actions; its protected constructor lets only subclasses create
 * instances.
 */
namespace Assets.Scripts
{
    public abstract class TutorialAiAction
    {
        protected TutorialAiAction()
        {
        }
    }
}
