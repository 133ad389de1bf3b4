/*
 * Maps each kind of task trigger to the class that runs it. The base holder stores a System.Type,
 * and each subclass's parameterless constructor fixes that Type to one trigger class from
 * Assets.Scripts.Achievments. Choosing which holder subclass to create therefore chooses which
 * trigger type is recorded.
 */
using System;
using Assets.Scripts.Achievments;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class TaskTriggerHolder
    {
        /// <summary>
        /// The field is protected, so subclasses could write it directly, but the constructors
        /// below set it through the property.
        /// </summary>
        protected Type _triggerClass;

        public Type TriggerClass
        {
            get { return _triggerClass; }
            set { _triggerClass = value; }
        }
    }

    public class Have1FriendTriggerHolder : TaskTriggerHolder
    {
        public Have1FriendTriggerHolder()
        {
            // The property setter is public, so a caller can still replace the type after
            // construction. The subclasses that follow use the same pattern, each with its own
            // trigger type.
            TriggerClass = typeof(Have1FriendTrigger);
        }
    }

    [Serializable]
    public class ConnectToFacebookTriggerHolder : TaskTriggerHolder
    {
        public ConnectToFacebookTriggerHolder()
        {
            TriggerClass = typeof(ConnectToFacebookTrigger);
        }
    }

    [Serializable]
    public class ConnectToUplayTriggerHolder : TaskTriggerHolder
    {
        public ConnectToUplayTriggerHolder()
        {
            TriggerClass = typeof(ConnectToUplayTrigger);
        }
    }

    [Serializable]
    public class CraftFirstCardTriggerHolder : TaskTriggerHolder
    {
        public CraftFirstCardTriggerHolder()
        {
            TriggerClass = typeof(CraftFirstCardTrigger);
        }
    }

    [Serializable]
    public class Have5Level50HeroesHolder : TaskTriggerHolder
    {
        public Have5Level50HeroesHolder()
        {
            TriggerClass = typeof(Have5Level50Heroes);
        }
    }

    [Serializable]
    public class WinFirsRankedGameTriggerHolder : TaskTriggerHolder
    {
        public WinFirsRankedGameTriggerHolder()
        {
            TriggerClass = typeof (WinFirstRankedGameTrigger);
        }
    }

    [Serializable]
    public class Complete500MissionsTriggerHolder : TaskTriggerHolder
    {
        public Complete500MissionsTriggerHolder()
        {
            TriggerClass = typeof(Complete500MissionsTrigger);
        }
    }
}
