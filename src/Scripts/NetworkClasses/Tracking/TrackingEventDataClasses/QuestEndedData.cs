/*
 * Payload for a finished quest: its type, id, end reason, reward kind and detail, and its age.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class QuestEndedData : CustomTrackingEventDataCommon
    {
        public string QuestType { get; set; }
        public int QuestId { get; set; }
        public string EndReason {get;set;}
        public string RewardType { get; set; }
        public string PreciseReward { get; set; }
        public int QuestAge { get; set; }
    }
}
