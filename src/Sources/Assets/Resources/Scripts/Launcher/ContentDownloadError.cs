namespace Assets.Scripts.Launcher
{
	internal enum ContentDownloadError
	{
		//
		// Résumé :
		//     The game server is currently in maintenance mode, preventing this client to
		//     continue.
		GameServerInMaintenance,
		//
		// Résumé :
		//     The client is out of date and need to be updated before going any further.
		ClientOutOfDate,
		//
		// Résumé :
		//     An error occured while checking online build's informations.
		BundleCheckOnlineError,
		//
		// Résumé :
		//     The downloaded patch is corrupted. Please retry or contact customer service.
		PatchCorrupted,
		//
		// Résumé :
		//     An invalid filename has been detected by the UPlay Filter.
		InvalidFilename,
		//
		// Résumé :
		//     An error occured while downloading some files from the patch.
		FileDownloadFailed,
		//
		// Résumé :
		//     There is not enough space left in the device so as to download the requested patch.
		NotEnoughSpaceLeftOnDevice
	}
}
