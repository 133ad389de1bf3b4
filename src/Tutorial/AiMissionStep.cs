/*
 * Groups an integer step id with an ordered list of AI tutorial actions for that step.
 */
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class AiMissionStep
    {
        private int _stepId;

        /// <summary>
        /// The list starts empty, so Actions is non-null until the setter replaces it, and the
        /// setter also accepts null.
        /// </summary>
        private List<TutorialAiAction> _actions = new List<TutorialAiAction>();

        public int StepId
        {
            get { return _stepId; }
            set { _stepId = value; }
        }

        public List<TutorialAiAction> Actions
        {
            get { return _actions; }
            set { _actions = value; }
        }
    }
}
