/*
 * Download progress: Pending (0), Downloading (1), then Complete (2).
 */
namespace Assets.Scripts.Launcher
{
	internal enum DownloadStatus
	{
		Pending,
		Downloading,
		Complete
	}
}
