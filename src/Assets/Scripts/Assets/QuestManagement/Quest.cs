using Assets.Scripts.DataHolders;

namespace Assets.Scripts.Quests
{
    public class Quest
    {
        private readonly QuestParameters _questParameters;
        private readonly TaskHolder _questInfos;

        public Quest(QuestParameters questParameters)
        {
            _questParameters = questParameters;
            _questInfos = Globals.TasksDatabase.FindTask(questParameters.TaskId);
        }

        public QuestParameters Param
        {
            get { return _questParameters; }
        }

        public TaskHolder QuestInfos
        {
            get { return _questInfos; }
        }
    }
}
