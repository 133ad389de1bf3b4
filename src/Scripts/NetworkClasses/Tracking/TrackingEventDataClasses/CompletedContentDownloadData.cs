namespace Assets.Scripts.NetworkClasses
{
    public class CompletedContentDownloadData : CustomTrackingEventData
    {
        public string DownloadId;
        public string Outcome;
        public int TryNb;
        public int DurationInSec;
        public int FilesToDownloadCount;
        public int DownloadedCount;

        public CompletedContentDownloadData(string downloadId, string outcome, int tryNb, int durationInSec, int filesToDownloadCount, int downloadedCount)
        {
            DownloadId = downloadId;
            Outcome = outcome;
            TryNb = tryNb;
            DurationInSec = durationInSec;
            FilesToDownloadCount = filesToDownloadCount;
            DownloadedCount = downloadedCount;
        }
    }
}
