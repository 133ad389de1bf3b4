namespace Assets.Scripts.Launcher
{
	internal enum ContentDownloadOutcome
	{
		//
		// Résumé :
		//     Download completed without any issue.
		full,
		//
		// Résumé :
		//     Some critical files have to be downloaded further on in the game before going
		//     further.
		@partial,
		//
		// Résumé :
		//     An unrecoverable error happened at startup.
		startfailure
	}
}
