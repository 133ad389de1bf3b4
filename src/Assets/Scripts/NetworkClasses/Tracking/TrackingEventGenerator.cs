using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    public class TrackingEventGenerator
    {
        private const string ContentDownloadEventType = "custom.content.download";

        // Content download events happen at start-up, before the player is logged in and tracking is up.
        private List<CustomTrackingEventData> _pendingContentDownloadData;

        public TrackingEventGenerator()
        {
            _pendingContentDownloadData = new List<CustomTrackingEventData>();
        }

        public void OnApplicationPause(bool applicationIsLosingFocus)
        {
            if (applicationIsLosingFocus)
            {
                TrackingManager.Flush(true);
            }
        }

        public void OnPlayerLoggedIn()
        {
            TrackingManager.Init();
            TrackingManager.Reset();
            foreach (CustomTrackingEventData data in _pendingContentDownloadData)
            {
                TrackingManager.SendEvent(ContentDownloadEventType, data);
            }
            _pendingContentDownloadData.Clear();
        }

        public void SendContentDownloadData(CustomTrackingEventData data)
        {
            if (TrackingManager.IsInitialized)
            {
                TrackingManager.SendEvent(ContentDownloadEventType, data);
            }
            else
            {
                _pendingContentDownloadData.Add(data);
            }
        }
    }
}
