using System;
using System.Collections.Generic;

namespace Assets.Scripts.DataHolders
{
    /// <summary>
    /// Container of all tasks that can be loaded from a file
    /// </summary>
    [Serializable]
    public class TasksListHolder
    {
        [UnityEngine.SerializeField, FullSerializer.fsProperty]
        private int _highestDatabaseIndex;

        [UnityEngine.SerializeField, FullSerializer.fsProperty]
        private List<TaskHolder> _tasks = new List<TaskHolder>();

        /// <summary>
        /// Contains all tasks defined in this list
        /// </summary>
        public List<TaskHolder> Tasks
        {
            get { return _tasks; }
        }

        /// <summary>
        /// Generates a new unique database index
        /// </summary>
        /// <returns>A unique database index</returns>
        public int GenerateNewDatabaseIndex()
        {
            _highestDatabaseIndex++;
            return _highestDatabaseIndex;
        }

        /// <summary>
        /// Adds a new task to the loadable list, with a unique database index
        /// </summary>
        public TaskHolder AddNewEmptyTask()
        {
            TaskHolder newTask = new TaskHolder { DatabaseId = GenerateNewDatabaseIndex() };
            Tasks.Add(newTask);
            return newTask;
        }

        /// <summary>
        /// Removes one task from the list
        /// </summary>
        /// <param name="task">The task to remove</param>
        public void RemoveTask(TaskHolder task)
        {
            Tasks.Remove(task);
        }

        /// <summary>
        /// Find a task in the list
        /// </summary>
        /// <param name="databaseId">The database index of the requiered task</param>
        /// <returns>The task found, or null</returns>
        public TaskHolder FindTask(int databaseId)
        {
            foreach (TaskHolder task in Tasks)
            {
                if (task.DatabaseId == databaseId)
                {
                    return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the list
        /// </summary>
        public void Reset()
        {
            Tasks.Clear();
        }
    }
}
