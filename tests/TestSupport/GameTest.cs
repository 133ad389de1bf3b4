// The shared fixture of the tests: a test class derives from GameTest.
// Once per test run: the engine stand-in's folders in a fresh temporary folder, a copy of the repository's data
// (a test may change it) served by the backend stand-in on a free 127.0.0.1 port, and Config pointed at it.
// Before each test: the served data restored, the engine's folders and PlayerPrefs emptied; before and after each
// test: the engine reset (EngineLoop.Reset) with the game's statics that a start sets up.
// RunBootFlow runs the boot scene (the same objects as the start program) until GameFlow asks for the next scene.
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.NetworkClasses;
using Backend;
using Boot;
using UnityEngine;
using Xunit;

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private static readonly object _lock = new object();
        private static string _root;
        private static string _repoData;
        private static string _servedData;
        private static BackendServer _backend;

        protected GameTest()
        {
            SetUpOnce();
            ResetEngine();
            ResetFolders();
        }

        public static BackendServer Backend
        {
            get { return _backend; }
        }

        // The data folder the backend serves (a copy of the repository's data/, restored before each test).
        public static string ServedDataFolder
        {
            get { return _servedData; }
        }

        // The folder the game's data files are downloaded to (<temporaryCachePath>/Datas).
        public static string CachedDataFolder
        {
            get { return Path.Combine(Application.temporaryCachePath, "Datas"); }
        }

        // Builds the boot scene and steps frames until GameFlow asks for the next scene; fails the test when a step
        // fails (GameFlow's error popup) or time runs out.
        public static BootScene RunBootFlow()
        {
            BootScene scene = BootScene.Build();
            if (!scene.Run(Timeout, null))
            {
                string error = scene.ErrorMessage;
                Assert.Fail(error != null ? "A boot step failed: " + error : "The boot flow timed out while showing: " + scene.LoadingMessage);
            }
            return scene;
        }

        // Steps engine frames until the condition holds (true) or the time is up (false).
        public static bool StepUntil(Func<bool> condition)
        {
            return BootScene.StepUntil(condition, Timeout);
        }

        // The names of the files the backend served under a path ("data/v1/download/", "assetbundles/") since the
        // given point of its request log (Backend.RequestLog.Count taken before).
        public static List<string> Downloads(int fromRequest, string pathPart)
        {
            return LocalServices.Downloads(_backend, fromRequest, pathPart);
        }

        // Ends a start as the end of the process would: every engine object, and the game's statics that a start
        // sets up and that a next start would find stale (the bundles AssetBundleManager keeps loaded, the online
        // services and the tracking, the metadata listener of the destroyed NetworkInitializer, NodeProfile's defaults).
        public static void ResetEngine()
        {
            if (UnityEngine.Object.FindObjectOfType<AssetBundleManager>() != null)
            {
                AssetBundleManager.Shutdown();
            }
            // a bundle whose load was in flight (the menu's, loading as the test ended) completes into them at the shutdown
            foreach (string field in new string[] { "_loadedAssetBundles", "_dependencies" })
            {
                ((System.Collections.IDictionary)typeof(AssetBundleManager).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
            }
            OnlineServiceLocator.Release();
            TrackingManager.Term();
            EngineLoop.Reset();
            // the touch manager, with the handlers of a start's objects
            typeof(TouchScript.TouchManagerInstance).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            DebugConstants.UseCheat = false;
            PlaygroundInitializer.SignOutAccount();
            BuildInfo.MetadataRequestCompleted = null;
            // NodeProfile's defaults (the public data a new profile reads, such as its onboarding) are made once a process
            typeof(NodeProfile).GetField("_host_id", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // the news feed's services and downloads, made once a process on the services of the start that first shows news
            foreach (string field in new string[] { "_service", "_bservice", "_imagesToDownload" })
            {
                typeof(NewsFeed).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        private static int _accounts;

        // Logs a session in with a new account, as the login panel does (LoginProfileCommand).
        protected static ProfileSession LogIn(ProfileSession session)
        {
            _accounts++;
            string mail = "player" + _accounts + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@test.local";
            Backend.AddAccount(mail, "secret");
            NodeProfileEventArgs result = null;
            session.RequestProfileCommand(new LoginProfileCommand { MailAddress = mail, Password = "secret" }, delegate (object sender, NodeProfileEventArgs e) { result = e; });
            Assert.True(StepUntil(delegate { return result != null; }), "no login answer");
            Assert.True(result.success, "login failed: " + result.errorMessage);
            return session;
        }

        public virtual void Dispose()
        {
            ResetEngine();
        }

        private static void SetUpOnce()
        {
            lock (_lock)
            {
                if (_backend != null)
                {
                    return;
                }
                _repoData = LocalServices.FindDataFolder(AppContext.BaseDirectory);
                if (_repoData == null)
                {
                    throw new InvalidOperationException("No data folder beside the tests: " + AppContext.BaseDirectory);
                }
                _root = Path.Combine(Path.GetTempPath(), "rabbids-tests-" + Guid.NewGuid().ToString("N"));
                _servedData = Path.Combine(_root, "data");
                CopyFolder(_repoData, _servedData);
                LocalServices.SetEnginePaths(_root, _servedData);
                _backend = LocalServices.StartBackend(LocalServices.FreePort(), _servedData, _root);
                LocalServices.PointConfigAt(_backend);
                AppDomain.CurrentDomain.ProcessExit += delegate
                {
                    _backend.Stop();
                    try
                    {
                        Directory.Delete(_root, true);
                    }
                    catch (IOException)
                    {
                    }
                };
            }
        }

        private static void ResetFolders()
        {
            PlayerPrefs.DeleteAll();
            EmptyFolder(Application.temporaryCachePath);
            EmptyFolder(Application.persistentDataPath);
            Directory.Delete(_servedData, true);
            CopyFolder(_repoData, _servedData);
        }

        private static void EmptyFolder(string folder)
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                File.Delete(file);
            }
            foreach (string child in Directory.GetDirectories(folder))
            {
                Directory.Delete(child, true);
            }
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }
}
