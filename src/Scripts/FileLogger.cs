/*
 * Appends debug lines to a text file in Unity's persistent data folder. Init opens the writer,
 * Debug writes and flushes each line, and Term disposes it. If Init was never called or opening
 * failed, Debug does nothing.
 */
using System.IO;
using UnityEngine;

namespace Assets.Scripts
{
	public static class FileLogger
	{
		private static readonly string logFileName = "rcg_log.txt";

		private static string persistantPath;

		private static StreamWriter stream;

		public static void Init()
		{
			persistantPath = Application.persistentDataPath;
			// When the persistent path is null, the null stays here and the += below yields only
			// the file name, so the file opens relative to the working directory.
			string persistantDataPath = (persistantPath == null) ? persistantPath : (persistantPath + "/");
			persistantDataPath += logFileName;
			try
			{
				stream = File.AppendText(persistantDataPath);
			}
			catch
			{
				// ignored
			}
		}

		public static void Debug(string logMsg)
		{
			if (stream == null)
			{
				return;
			}

			stream.WriteLine(logMsg);
			stream.Flush();
		}

		public static void Term()
		{
			if (stream == null)
			{
				return;
			}

			stream.Dispose();
		}
	}
}
