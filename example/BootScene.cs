// The boot scene as Unity builds it from the scene file: its objects, the serialized fields of their components
// (stand-in components where the scene has UI), and the frame loop that runs the scene until GameFlow asks for the
// next one. Shared by the start program and the tests (which compile this file too).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Assets.Scripts;
using Assets.Scripts.Mono;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.NetworkClasses;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Boot
{
    public class BootScene
    {
        public const string NextSceneName = MenuScene.Name;
        public const float FrameTime = 1f / 30f;

        private GameFlow _gameFlow;
        private NetworkInitializer _networkInitializer;
        private TextMeshProUGUI _loadingText;

        public GameFlow GameFlow
        {
            get { return _gameFlow; }
        }

        public NetworkInitializer NetworkInitializer
        {
            get { return _networkInitializer; }
        }

        // The message GameFlow shows (its LoadingText without the dots).
        public string LoadingMessage
        {
            get
            {
                string text = _loadingText.text;
                if (text == null)
                {
                    return string.Empty;
                }
                int end = text.IndexOf('\n');
                return end < 0 ? text : text.Substring(0, end);
            }
        }

        // The text of the error popup GameFlow opens when a step fails, null while none is open.
        public string ErrorMessage
        {
            get
            {
                GenericPopup popup = UnityEngine.Object.FindObjectOfType<GenericPopup>();
                if (popup == null)
                {
                    return null;
                }
                return popup.transform.Find("_content").GetComponent<TextMeshProUGUI>().text;
            }
        }

        public bool IsNextSceneRequested
        {
            get { return EngineLoop.RequestedScene != null; }
        }

        public static BootScene Build()
        {
            BootScene scene = new BootScene();
            // the build settings' other scenes, loaded by Application.LoadLevel
            EngineLoop.Scenes[MenuScene.Name] = MenuScene.Build;
            EngineLoop.Scenes[GameSessionScene.Name] = GameSessionScene.Build;

            new GameObject("ApplicationSupervisor").AddComponent<ApplicationSupervisor>();
            new GameObject("AutoLog").AddComponent<AutoLog>();
            new GameObject("TimerFactory").AddComponent<TimerFactory>();
            new GameObject("NotificationConfig").AddComponent<NotificationConfig>();
            // The object the online services run their requests on (NetworkPrefabManager.Default).
            GameObject network = new GameObject("Network");
            network.AddComponent<NetworkPrefab>();
            network.AddComponent<OnlineServiceLocator>();
            scene._networkInitializer = new GameObject("NetworkInitializer").AddComponent<NetworkInitializer>();

            GameObject root = new GameObject("GameFlow");
            root.SetActive(false);
            GameFlow gameFlow = root.AddComponent<GameFlow>();
            scene._gameFlow = gameFlow;
            scene._loadingText = AddChild(root, "LoadingText").AddComponent<TextMeshProUGUI>();
            GameObject bar = AddChild(root, "DownloadingBar");
            GameObject mask = AddChild(bar, "Mask");
            ((RectTransform)mask.transform).sizeDelta = new Vector2(600f, 20f);
            ProgressBar downloadingBar = bar.AddComponent<ProgressBar>();
            SetField(downloadingBar, "_mask", mask.transform);
            SetField(downloadingBar, "_speed", 1f);
            TextMeshProUGUI downloadingText = AddChild(bar, "DownloadingText").AddComponent<TextMeshProUGUI>();
            GameObject splash = AddChild(root, "Splash");
            splash.AddComponent<Image>();
            splash.SetActive(false);
            GameObject disclaimer = AddChild(root, "Disclaimer");
            disclaimer.AddComponent<TextMeshProUGUI>();
            disclaimer.SetActive(false);

            List<GameFlowStep> steps = new List<GameFlowStep>();
            steps.Add(AddStep(root, typeof(AppInitializer)));
            GameFlowStep splashStep = AddStep(root, typeof(SplashVallara));
            SetField(splashStep, "_splashObject", splash);
            SetField(splashStep, "_duration", 2f);
            steps.Add(splashStep);
            GameFlowStep disclaimerStep = AddStep(root, typeof(DisclaimerFlowStep));
            SetField(disclaimerStep, "_disclaimerArea", disclaimer);
            SetField(disclaimerStep, "_disclaimerDuration", 3f);
            SetField(disclaimerStep, "_disclaimerFastDuration", 1f);
            steps.Add(disclaimerStep);
            GameFlowStep networkStep = AddStep(root, typeof(NetworkInitializationFlowStep));
            SetField(networkStep, "_networkInitializer", scene._networkInitializer);
            steps.Add(networkStep);
            steps.Add(AddStep(root, GameType("Assets.Scripts.Launcher.DataLauncher")));
            steps.Add(AddStep(root, GameType("Assets.Scripts.Launcher.AssetBundleLauncher")));
            steps.Add(AddStep(root, typeof(DataLoader)));

            gameFlow.Steps = steps;
            gameFlow.NextSceneName = NextSceneName;
            gameFlow.LoadingText = scene._loadingText;
            gameFlow.DownloadingBar = downloadingBar;
            gameFlow.DownloadingText = downloadingText;
            gameFlow.DotApparitionTime = 0.3f;
            root.SetActive(true);
            return scene;
        }

        // One frame of the engine, then a short pause for the answers that come over the network.
        public static void StepFrame()
        {
            EngineLoop.Step(FrameTime);
            Thread.Sleep(1);
        }

        // Steps frames until the condition holds (true) or the time is up (false).
        public static bool StepUntil(Func<bool> condition, TimeSpan timeout)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > timeout)
                {
                    return false;
                }
                StepFrame();
            }
            return true;
        }

        // Steps frames until GameFlow asks for the next scene (true), or a step fails (its error popup opens) or the
        // time is up (false). Each new message that GameFlow shows goes to onMessage (when given).
        public bool Run(TimeSpan timeout, Action<string> onMessage)
        {
            string lastMessage = null;
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed <= timeout)
            {
                if (onMessage != null)
                {
                    string message = LoadingMessage;
                    if (message != lastMessage && message.Length > 0)
                    {
                        onMessage(message);
                    }
                    lastMessage = message;
                }
                if (ErrorMessage != null)
                {
                    return false;
                }
                if (IsNextSceneRequested)
                {
                    return true;
                }
                StepFrame();
            }
            return false;
        }

        // The scene's steps are disabled components of active objects: GameFlow enables each in turn.
        private static GameFlowStep AddStep(GameObject root, Type stepType)
        {
            GameObject go = AddChild(root, stepType.Name);
            GameFlowStep step = (GameFlowStep)go.AddComponent(stepType);
            step.enabled = false;
            return step;
        }

        private static GameObject AddChild(GameObject parent, string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // Some steps are internal classes of the game's assembly: the scene names them by script.
        private static Type GameType(string fullName)
        {
            return typeof(GameFlow).Assembly.GetType(fullName, true);
        }

        // As the scene file sets a serialized field (private ones too, of the class or of a base class).
        internal static void SetField(object target, string name, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
