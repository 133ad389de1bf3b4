/*
 * Serializable record for one task. It holds a database id, parameters, a list of rewards and
 * prerequisites. A new task starts with empty nested objects, and a copy with a fresh id is made
 * by a FullSerializer round trip.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;

namespace Assets.Scripts.DataHolders
{
    [System.Serializable]
    public class TaskHolder
    {
        [SerializeField]
        [fsProperty]
        private int _databaseId = 0;
        [SerializeField]
        [fsProperty]
        private TaskParametersHolder _taskParameters;
        [SerializeField]
        [fsProperty]
        private List<TaskRewardParameterHolder> _taskRewardList;
        [SerializeField]
        [fsProperty]
        private TaskPrerequisitesHolder _taskPrerequisites;

        /// <summary>
        /// Allocates all three nested objects, so a new task never exposes null parameters, rewards
        /// or prerequisites until a setter replaces them.
        /// </summary>
        public TaskHolder()
        {
            _taskParameters = new TaskParametersHolder();
            _taskRewardList = new List<TaskRewardParameterHolder>();
            _taskPrerequisites = new TaskPrerequisitesHolder();
        }

        public int DatabaseId { get { return _databaseId; } set { _databaseId = value; } }
        public TaskParametersHolder TaskParameters { get { return _taskParameters; } set { _taskParameters = value; } }
        public List<TaskRewardParameterHolder> RewardList { get { return _taskRewardList; } set { _taskRewardList = value; } }
        public TaskPrerequisitesHolder Prerequisites { get { return _taskPrerequisites; } set { _taskPrerequisites = value; } }

        /// <summary>
        /// Serializes this task to fsData, then deserializes that into a new TaskHolder, which
        /// gives a copy with no shared nested objects. Finally it overwrites the id. Only the
        /// serialize step is asserted; the result of the deserialize call is not checked.
        /// </summary>
        public TaskHolder CloneWithId(int newId)
        {
            fsData data;
            TaskHolder newTask = new TaskHolder();

            // With cycle optimization off, objects referenced more than once are written out in
            // full each time instead of as references. The copy therefore gets separate instances.
            fsSerializer serializer = new fsSerializer { UseCycleOptimization = false };
            serializer.TrySerialize(this, out data).AssertSuccess();
            serializer.TryDeserialize(data, ref newTask);

            newTask.DatabaseId = newId;

            return newTask;
        }
    }
}
