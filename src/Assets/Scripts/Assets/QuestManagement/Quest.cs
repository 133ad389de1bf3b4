namespace Assets.Scripts.Quests
{
    public class Quest
    {
        private readonly QuestParameters _questParameters;

        public Quest(QuestParameters questParameters)
        {
            _questParameters = questParameters;
        }

        public QuestParameters Param
        {
            get { return _questParameters; }
        }
    }
}
