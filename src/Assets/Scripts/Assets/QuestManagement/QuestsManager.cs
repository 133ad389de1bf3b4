using System.Collections.Generic;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Quests
{
    public class QuestsManager
    {
        private readonly NodeProfile _profile;
        private readonly List<Quest> _questList = new List<Quest>(5);

        public QuestsManager(NodeProfile profile)
        {
            _profile = profile;
            InitQuestListFromProfile();
        }

        public void InitQuestListFromProfile()
        {
            _questList.Clear();
            if (_profile == null || _profile.QuestsParameters == null || _profile.QuestsParameters.Content == null)
            {
                return;
            }

            foreach (QuestParameters param in _profile.QuestsParameters.Content)
            {
                _questList.Add(new Quest(param));
            }
        }

        public Quest GetQuestIndex(int index)
        {
            if (index < 1 || index > _questList.Count)
            {
                return null;
            }
            return _questList[index - 1];
        }

        public int GetCurrentQuestId()
        {
            InitQuestListFromProfile();
            if (_questList.Count == 0)
            {
                return -1;
            }

            int index = _profile.NumberOfCompletedQuestDays;
            if (index >= _questList.Count)
            {
                index = _questList.Count - 1;
            }
            return _questList[index].Param.TaskId;
        }

        public int GetLastWonQuestId()
        {
            if (_profile == null || _profile.QuestsParameters == null)
            {
                return -1;
            }
            return _profile.QuestsParameters.LastWonQuest;
        }

        public List<RewardParameters> GetRewardList()
        {
            InitQuestListFromProfile();
            int questId = GetLastWonQuestId();
            foreach (Quest quest in _questList)
            {
                if (quest.Param.TaskId == questId)
                {
                    return quest.Param.RewardList;
                }
            }
            return new List<RewardParameters>();
        }
    }
}
