namespace Assets.Scripts.NetworkClasses
{
    public class FailedContentDownloadData : CustomTrackingEventData
    {
        public string DownloadId;
        public string Outcome;
        public int TryNb;
        public int DurationInSec;
        public int FilesToDownloadCount;
        public int DownloadedCount;
        public string Error;

        public FailedContentDownloadData(string downloadId, string outcome, int tryNb, int durationInSec, int filesToDownloadCount, int downloadedCount, string error)
        {
            DownloadId = downloadId;
            Outcome = outcome;
            TryNb = tryNb;
            DurationInSec = durationInSec;
            FilesToDownloadCount = filesToDownloadCount;
            DownloadedCount = downloadedCount;
            Error = error;
        }
    }
}
