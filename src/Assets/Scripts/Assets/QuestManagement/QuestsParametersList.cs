using System;
using System.Collections.Generic;

namespace Assets.Scripts.Quests
{
    [Serializable]
    public class QuestsParametersList
    {
        public QuestsParametersList()
        {
            Content = new List<QuestParameters>();
        }

        public List<QuestParameters> Content { get; private set; }

        public int LastWonQuest { get; set; }
    }
}
