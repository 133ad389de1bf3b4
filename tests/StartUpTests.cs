using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Boot;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartUpTests : GameTest
    {
        [Fact]
        public void TheBootFlowDownloadsTheDataAndAsksForTheNextScene()
        {
            List<string> exceptions = new List<string>();
            Application.LogCallback onLog = delegate (string condition, string stackTrace, LogType type)
            {
                if (type == LogType.Exception)
                {
                    exceptions.Add(condition + stackTrace);
                }
            };
            Application.logMessageReceived += onLog;
            try
            {
                RunBootFlow();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }

            Assert.Empty(exceptions);
            Assert.Equal(BootScene.NextSceneName, EngineLoop.RequestedScene);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<NotificationConfig>());
            LoadingScreen loading = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
            string hint = ((TextMeshProUGUI)typeof(LoadingScreen).GetField("_tipText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading)).text;
            Assert.False(string.IsNullOrEmpty(hint));
            Assert.DoesNotContain(":EnglishFinal", hint);
            string[] dataFiles = Directory.GetFiles(ServedDataFolder, "*.json");
            Assert.NotEmpty(dataFiles);
            foreach (string file in dataFiles)
            {
                string cached = Path.Combine(CachedDataFolder, Path.GetFileName(file));
                Assert.True(File.Exists(cached), "not downloaded: " + cached);
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(cached));
            }
            foreach (string bundle in Directory.GetFiles(Path.Combine(ServedDataFolder, "AssetBundles", AssetLoadingUtilities.GetPlatformName())))
            {
                Assert.True(File.Exists(Path.Combine(AssetLoadingUtilities.GetPatchDirectory(), Path.GetFileName(bundle))), "bundle not downloaded: " + bundle);
            }
        }

        [Fact]
        public void ASecondStartDownloadsOnlyTheDataFilesThatChanged()
        {
            RunBootFlow();
            ResetEngine();

            int secondStart = Backend.RequestLog.Count;
            RunBootFlow();
            Assert.Empty(Downloads(secondStart, "data/v1/download/"));
            Assert.Empty(Downloads(secondStart, "assetbundles/"));
            ResetEngine();

            string changed = Path.Combine(ServedDataFolder, "craft.json");
            File.AppendAllText(changed, "\n");
            string unchanged = Path.Combine(CachedDataFolder, "classes.json");
            DateTime unchangedWritten = File.GetLastWriteTimeUtc(unchanged);
            int thirdStart = Backend.RequestLog.Count;
            RunBootFlow();

            Assert.Equal(new List<string> { "craft.json" }, Downloads(thirdStart, "data/v1/download/"));
            Assert.Equal(File.ReadAllBytes(changed), File.ReadAllBytes(Path.Combine(CachedDataFolder, "craft.json")));
            Assert.Equal(unchangedWritten, File.GetLastWriteTimeUtc(unchanged));
            Assert.Equal(BootScene.NextSceneName, EngineLoop.RequestedScene);
        }
    }
}
