namespace Assets.Scripts.NetworkClasses
{
    public class FailedBeforeStartContentDownloadData : CustomTrackingEventData
    {
        public string Outcome;
        public int TryNb;
        public int DurationInSec;
        public string Error;

        public FailedBeforeStartContentDownloadData(string outcome, int tryNb, int durationInSec, string error)
        {
            Outcome = outcome;
            TryNb = tryNb;
            DurationInSec = durationInSec;
            Error = error;
        }
    }
}
