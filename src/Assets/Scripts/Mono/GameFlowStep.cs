/*
 * Base for one step of a sequenced flow. A subclass reports its outcome through NotifyStepComplete
 * or NotifyStepFailure, which invoke the matching action only when a handler is attached. It may
 * override OnFailure to react when the flow fails.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono
{
    public abstract class GameFlowStep : MonoBehaviour
    {
        public UnityAction StepComplete;
        public UnityAction<string> StepFailure;
        public UnityAction<string> StepMessage;
        public UnityAction<string, float> ProgressBarUpdated;

        protected virtual void NotifyStepComplete()
        {
            if (StepComplete != null)
            {
                StepComplete();
            }
        }

        protected virtual void NotifyStepFailure(string errorMessage)
        {
            if (StepFailure != null)
            {
                StepFailure(errorMessage);
            }
        }

        public virtual void OnFailure()
        {
        }
    }
}
