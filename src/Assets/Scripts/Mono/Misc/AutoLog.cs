/*
 * Mirrors every Unity log message into FileLogger. Awake keeps the object across scenes and starts
 * the logger, OnEnable subscribes, and OnDisable stops the logger and unsubscribes.
 */
using System.Diagnostics;
using UnityEngine;

namespace Assets.Scripts
{
	public class AutoLog : MonoBehaviour
	{
		protected void Awake()
		{
			DontDestroyOnLoad(gameObject);

			FileLogger.Init();
		}

		protected void OnEnable()
		{
			Application.logMessageReceived += HandleLogEntry;
		}

		private static void HandleLogEntry(string logEntry, string stackTrace, LogType logType)
		{
			FileLogger.Debug(logEntry);

			// Stack traces are written for every type except plain Log.
			if (logType != LogType.Log)
			{
				FileLogger.Debug(stackTrace);
			}
		}

		private void OnDisable()
		{
			FileLogger.Term();

			Application.logMessageReceived -= HandleLogEntry;
		}
	}
}
