/*
 * Holds one mission step as an ordered list of tutorial actions paired with a list of end
 * conditions.
 */
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class MissionStep
    {
        /// <summary>
        /// Both lists start empty, so the getters return non-null lists unless a setter assigns
        /// null.
        /// </summary>
        private List<TutorialAction> _actions = new List<TutorialAction>();
        private List<TutorialCondition> _endConditions = new List<TutorialCondition>();

        public List<TutorialAction> Actions
        {
            get { return _actions; }
            set { _actions = value; }
        }

        public List<TutorialCondition> EndConditions
        {
            get { return _endConditions; }
            set { _endConditions = value; }
        }
    }
}
