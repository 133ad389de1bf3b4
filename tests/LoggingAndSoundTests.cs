using System.IO;
using Assets.Scripts;
using Assets.Scripts.Mono;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LoggingAndSoundTests : GameTest
    {
        private static string LogFile
        {
            get { return Path.Combine(Application.persistentDataPath, "rcg_log.txt"); }
        }

        // The log file as another program reads it while the game still writes to it.
        private static string ReadLog()
        {
            using (FileStream stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void TheBootScenesAutoLogWritesTheGamesLogToTheLogFile()
        {
            RunBootFlow();

            string log = ReadLog();
            Assert.Contains("Current environment: " + BuildInfo.ENVIRONMENT, log);
            Assert.Contains("Linked to the server farm '" + Backend.FarmName + "'", log);
        }

        [Fact]
        public void TheLogFileIsAppendedToAndKeepsTheStackOfWarningsAndErrorsOnly()
        {
            File.WriteAllText(LogFile, "from the last start\n");
            Boot.BootScene.Build();

            Debug.Log("a plain message");
            Debug.LogWarning("a warning");
            string log = ReadLog();
            Assert.StartsWith("from the last start\n", log);
            int plain = log.IndexOf("a plain message");
            int warning = log.IndexOf("a warning");
            Assert.True(plain > 0 && warning > plain);
            Assert.DoesNotContain("LoggingAndSoundTests", log.Substring(plain, warning - plain));
            Assert.Contains("LoggingAndSoundTests", log.Substring(warning));

            ResetEngine();
            Debug.Log("after the log was closed");
            Assert.DoesNotContain("after the log was closed", ReadLog());
        }

        [Fact]
        public void TheLoggerIsSilencedByTheDebugConstant()
        {
            Boot.BootScene.Build();
            try
            {
                Assets.Scripts.Logger.Log("spoken");
                DebugConstants.NoIDontWantToBeSpammedThankYou = true;
                Assets.Scripts.Logger.Log("muted");
                Assets.Scripts.Logger.LogWarning("muted warning");
            }
            finally
            {
                DebugConstants.NoIDontWantToBeSpammedThankYou = false;
            }

            string log = ReadLog();
            Assert.Contains("spoken", log);
            Assert.DoesNotContain("muted", log);
        }

        [Fact]
        public void PlaySoundPostsTheWwiseEventOfTheSoundDataBank()
        {
            SoundManager sounds = SoundManager.Instance;
            int eventId = AkSoundsDataBank.Instance.SoundList[GameSound.UIMainButton];
            GameObject emitter = new GameObject("Emitter");
            AkSoundEngine.ClearRecord();

            sounds.PlaySound(GameSound.UIMainButton, emitter);
            Assert.Equal((uint)eventId, AkSoundEngine.LastPostedEventId);
            Assert.Same(emitter, AkSoundEngine.LastPostedEventGameObject);

            sounds.PlaySound(GameSound.CardPackOpeningDiamondClick);
            Assert.Equal((uint)AkSoundsDataBank.Instance.SoundList[GameSound.CardPackOpeningDiamondClick], AkSoundEngine.LastPostedEventId);
            Assert.Same(sounds.gameObject, AkSoundEngine.LastPostedEventGameObject);
            Assert.Equal(2, AkSoundEngine.Calls.FindAll(delegate (string call) { return call.StartsWith("PostEvent"); }).Count);
        }
    }
}
