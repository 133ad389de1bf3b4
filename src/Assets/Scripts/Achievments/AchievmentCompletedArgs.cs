using System;

namespace Assets.Scripts.Achievments
{
    public class AchievmentCompletedArgs : EventArgs
    {
        public AchievmentCompletedArgs(int achievmentId)
        {
            AchievmentId = achievmentId;
        }

        public int AchievmentId { get; private set; }
    }
}
