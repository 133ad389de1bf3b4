using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class AchievmentManager
    {
        private readonly NodeProfile _profile;
        private readonly List<AchievmentTrigger> _triggers = new List<AchievmentTrigger>();
        private readonly List<int> _raisedAchievments = new List<int>();
        private SocialUI _socialUi;

        private event EventHandler<AchievmentCompletedArgs> AchievmentCompleted;

        public AchievmentManager(NodeProfile profile)
        {
            _profile = profile;

            foreach (TaskHolder task in Globals.TasksDatabase.Tasks)
            {
                TaskParametersHolder parameters = task.TaskParameters;
                if (parameters == null || parameters.TaskType != TaskType.Achievment ||
                    parameters.SpecificTrigger == null || parameters.SpecificTrigger.TriggerClass == null)
                {
                    continue;
                }

                AchievmentTrigger trigger = Activator.CreateInstance(parameters.SpecificTrigger.TriggerClass) as AchievmentTrigger;
                if (trigger == null)
                {
                    continue;
                }

                trigger.AchievmentId = task.DatabaseId;
                if (parameters.MinValue > 0)
                {
                    trigger.GoalValue = parameters.MinValue;
                }
                _triggers.Add(trigger);
            }

            if (_profile != null)
            {
                _profile.LoadCompleted += ProfileLoadCompletedHandler;
            }
        }

        public void RegisterAchievmentCompleteHandler(EventHandler<AchievmentCompletedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            AchievmentCompleted += handler;
            CheckAchievments();
        }

        public void UnregisterAchievmentCompleteHandler(EventHandler<AchievmentCompletedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            AchievmentCompleted -= handler;
        }

        public void RegisterForSocialEvents(SocialUI socialUi)
        {
            if (socialUi == null || socialUi == _socialUi)
            {
                return;
            }
            _socialUi = socialUi;
            _socialUi.FacebookConnectionChangedState += FacebookConnectionChangedHandler;
        }

        public void CheckAchievments()
        {
            var handler = AchievmentCompleted;
            if (handler == null || _profile == null || !_profile.isLoggedIn)
            {
                return;
            }

            foreach (AchievmentTrigger trigger in _triggers)
            {
                int achievmentId = trigger.AchievmentId;
                if (_raisedAchievments.Contains(achievmentId) || _profile.IsAchievementComplete(achievmentId))
                {
                    continue;
                }

                if (trigger.IsCompleted(_profile))
                {
                    _raisedAchievments.Add(achievmentId);
                    handler(this, new AchievmentCompletedArgs(achievmentId));
                }
            }
        }

        private void ProfileLoadCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            if (e.success)
            {
                CheckAchievments();
            }
        }

        private void FacebookConnectionChangedHandler(bool connected)
        {
            if (!connected || Menu.ClientProfileSession == null)
            {
                return;
            }

            if (_profile.GetCountForAchievmentType(AchievmentCounterType.ConnectToFaceBook) <= 0)
            {
                Menu.ClientProfileSession.RequestProfileCommand(new UpdateFacebookConnectCountCommand(), FacebookCounterUpdatedHandler);
            }
        }

        private void FacebookCounterUpdatedHandler(object sender, NodeProfileEventArgs e)
        {
            if (!e.success)
            {
                UnityEngine.Debug.LogWarning("AchievmentManager: unable to update the Facebook counter: " + e.errorMessage);
            }
        }
    }
}
