using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.RightBodies;
using Boot;
using FullSerializer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsTests : GameTest
    {
        // ---- server directory and Config ----

        [Fact]
        public void TheMetadataOfTheServerDirectoryPointsEveryServiceAtTheBackend()
        {
            int start = Backend.RequestLog.Count;
            RunBootFlow();

            Assert.Contains("POST /infos/v1/metadata", Backend.RequestLog.GetRange(start, Backend.RequestLog.Count - start));
            Assert.True(BuildInfo.isMetadataLoaded);
            Assert.True(ServerDirectory.IsReady);
            Assert.Equal(Backend.Environment.ToUpper(), BuildInfo.ENVIRONMENT);
            ServerFarm farm = ServerDirectory.CurrentFarm;
            Assert.Equal(Backend.FarmName, farm.Name);
            foreach (KeyValuePair<string, List<ServiceInstance>> service in farm.Services)
            {
                foreach (ServiceInstance instance in service.Value)
                {
                    Assert.True(instance.URL.StartsWith(Backend.BaseUrl, StringComparison.Ordinal), service.Key + " points at " + instance.URL);
                }
            }
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "farm.json")));
        }

        [Fact]
        public void TheLoadedFarmFillsInTheDefaultsAndTheConfigOverridesWinOverIt()
        {
            RunBootFlow();
            FieldInfo currentFarm = typeof(ServerDirectory).GetField("_currentFarm", BindingFlags.Static | BindingFlags.NonPublic);
            object loaded = currentFarm.GetValue(null);
            try
            {
                ServerDirectory.Load(fsJsonParser.Parse("{\"name\":\"other\",\"environment\":\"uat\",\"region\":\"NCSA\",\"services\":["
                    + "{\"key\":\"front-end\",\"url\":\"http://127.0.0.1:9/\",\"load\":100,\"priority\":0},"
                    + "{\"key\":\"dynamic-store\",\"url\":\"http://127.0.0.1:9/store/\",\"load\":50,\"priority\":2}]}"));

                ServerFarm farm = ServerDirectory.CurrentFarm;
                Assert.Equal("other", farm.Name);
                Assert.Equal("NCSA", farm.Region);
                // the Config override (RCG_FE_ADDRESS, added by NetworkInitializer) wins over the farm's front-end
                Assert.Equal(Backend.BaseUrl, farm.GetServiceInstances("front-end")[0].URL);
                ServiceInstance store = farm.GetServiceInstances("dynamic-store")[0];
                Assert.Equal("http://127.0.0.1:9/store/", store.URL);
                Assert.Equal(50, store.Load);
                Assert.Equal(2, store.Priority);
                // a service the farm lacks comes from the default farm
                Assert.NotNull(farm.GetServiceInstances("uplayconnect"));
                Assert.True(ServerDirectory.IsCurrentFarmOutOfSync);
            }
            finally
            {
                currentFarm.SetValue(null, loaded);
            }
        }

        // A version the server refuses, a region it does not serve: the flow's error popup names them.
        [Theory]
        [InlineData("ncsa", MetadataRequestStatus.UNKNOWN_VERSION)]
        [InlineData("atlantis", MetadataRequestStatus.INVALID_REGION)]
        public void AMetadataRefusalBecomesTheFlowsErrorMessageWithTheVersionAndRegionFromTheSettings(string region, MetadataRequestStatus refusal)
        {
            string version = BuildInfo.VERSION;
            try
            {
                Environment.SetEnvironmentVariable("RCG_SERVER_REGION", region);
                File.WriteAllText(Config.GetConfigFilePath(), "{\"versionOverride\":\"RCG_TEST_VERSION\",\"logWebRequests\":true}");
                Backend.RequiredVersion = refusal == MetadataRequestStatus.UNKNOWN_VERSION ? version : null;

                BootScene scene = BootScene.Build();
                Assert.False(scene.Run(Timeout, null));

                Assert.Equal("RCG_TEST_VERSION", BuildInfo.VERSION);
                Assert.Equal(region.ToUpper(), BuildInfo.REGION);
                Assert.True(Config.getCurrent().logWebRequests);
                Assert.Equal(refusal, scene.NetworkInitializer.Status);
                Assert.Equal(Strings.GetMetadataRequestStatusLocErrorMessage(refusal, "RCG_TEST_VERSION", region.ToUpper()), scene.ErrorMessage);
                Assert.Contains("region " + region.ToUpper(), scene.ErrorMessage);
                Assert.Null(EngineLoop.RequestedScene);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RCG_SERVER_REGION", null);
                Backend.RequiredVersion = null;
                BuildInfo.VERSION = version;
                BuildInfo.SetRegion(BuildInfo.DEFAULT_REGION);
            }
        }

        [Fact]
        public void TheConfigFileWinsOverTheEnvironmentAndABrokenFileKeepsTheEnvironmentsSettings()
        {
            try
            {
                Environment.SetEnvironmentVariable("RCG_SERVER_REGION", "APAC");
                Environment.SetEnvironmentVariable("RCG_ENABLE_FPS_MONITOR_FOR_ALL", "1");
                Environment.SetEnvironmentVariable("RCG_NETWORK_CONSOLE_LOG_LEVEL", "4");
                File.WriteAllText(Config.GetConfigFilePath(), "{\"serverRegion\":\"NCSA\",\"networkConsoleLogLevel\":2,\"debugSoloInLocal\":true}");

                Config config = new Config();
                config.ParseEnvironmentVariables();
                config.ReadFromFile();
                Assert.Equal("NCSA", config.serverRegion);
                Assert.Equal(2, config.networkConsoleLogLevel);
                Assert.True(config.debugSoloInLocal);
                Assert.True(config.enableFPSMonitorForAll);

                File.WriteAllText(Config.GetConfigFilePath(), "{ not json");
                Config fromBrokenFile = new Config();
                fromBrokenFile.ParseEnvironmentVariables();
                fromBrokenFile.ReadFromFile();
                Assert.Equal("APAC", fromBrokenFile.serverRegion);
                Assert.Equal(4, fromBrokenFile.networkConsoleLogLevel);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RCG_SERVER_REGION", null);
                Environment.SetEnvironmentVariable("RCG_ENABLE_FPS_MONITOR_FOR_ALL", null);
                Environment.SetEnvironmentVariable("RCG_NETWORK_CONSOLE_LOG_LEVEL", null);
            }
        }

        // ---- sound, music and notification settings ----

        [Fact]
        public void TheSettingsSwitchesMuteAndUnmuteMusicAndSoundEffects()
        {
            RunBootFlow();
            MenuUIManager menu = LogInToMenu(NewAccount());
            ((MainMenuColumn)GetField(menu, "_mainMenuColumn")).SettingsButtonClickedEvent.Invoke();
            SettingsBody settings = (SettingsBody)GetField(menu, "_settingsBody");
            SwitchButton music = (SwitchButton)GetField(settings, "_musicSwitch");
            SwitchButton sound = (SwitchButton)GetField(settings, "_soundSwitch");

            Assert.True(music.IsOn);
            Assert.True(sound.IsOn);

            AkSoundEngine.ClearRecord();
            Click(music);
            Assert.False(music.IsOn);
            Assert.Equal(0f, AkSoundEngine.GetRTPCValue(GlobalConstants.MusicVolumeRtpc));
            Assert.Equal(0, PlayerPrefs.GetInt("MusicVolumeKey"));
            Assert.True(SoundManager.Instance.IsMusicMuted);

            Click(sound);
            Assert.Equal(0f, AkSoundEngine.GetRTPCValue(GlobalConstants.SfxVolumeRtpc));
            Assert.Equal(0, PlayerPrefs.GetInt("SfxVolumeKey"));

            Click(music);
            Assert.True(music.IsOn);
            Assert.Equal(100f, AkSoundEngine.GetRTPCValue(GlobalConstants.MusicVolumeRtpc));
            Assert.Equal(100, PlayerPrefs.GetInt("MusicVolumeKey"));
        }

        [Fact]
        public void TheFirstStartPlaysMusicAndSoundAndAMutedSettingStaysMutedAtTheNextStart()
        {
            RunBootFlow();
            Assert.Equal(100, PlayerPrefs.GetInt("MusicVolumeKey"));
            Assert.Equal(100, PlayerPrefs.GetInt("SfxVolumeKey"));
            Assert.Equal(100f, AkSoundEngine.GetRTPCValue(GlobalConstants.MusicVolumeRtpc));
            Assert.False(SoundManager.Instance.IsMusicMuted);
            SoundManager.Instance.ToggleSfx();
            ResetEngine();

            RunBootFlow();
            Assert.True(SoundManager.Instance.IsSfxMuted);
            Assert.Equal(0f, AkSoundEngine.GetRTPCValue(GlobalConstants.SfxVolumeRtpc));
            Assert.Equal(100f, AkSoundEngine.GetRTPCValue(GlobalConstants.MusicVolumeRtpc));
        }

        [Fact]
        public void ANotificationSwitchIsKeptInTheFileAndTheProfileAndShowsAgainAfterARestart()
        {
            RunBootFlow();
            string mail = NewAccount();
            Dictionary<string, SwitchButton> switches = OpenNotifications(LogInToMenu(mail));
            NotificationConfig config = UnityEngine.Object.FindObjectOfType<NotificationConfig>();
            foreach (SwitchButton s in switches.Values)
            {
                Assert.False(s.IsOn);
            }

            Click(switches["_dailyQuestSwitch"]);
            Assert.True(config.HasAcceptedNotification("HasAcceptedDailyQuest"));
            Assert.False(config.HasAcceptedNotification("HasAcceptedOther"));
            Assert.True(Menu.ClientProfileSession.Profile.ReadPublicData<bool>("HasAcceptedDailyQuest"));
            Assert.True(StepUntil(delegate { return (bool?)JObject.Parse(Backend.GetProfileDocument(mail)).SelectToken("pub.HasAcceptedDailyQuest") == true; }));

            ResetEngine();
            RunBootFlow();
            switches = OpenNotifications(LogInToMenu(mail));
            Assert.True(switches["_dailyQuestSwitch"].IsOn);
            Assert.False(switches["_newsSwitch"].IsOn);
        }

        // ---- the settings screens as the menu opens them ----

        private static void Click(SwitchButton switchButton)
        {
            Button visible = (Button)GetField(switchButton, switchButton.IsOn ? "_onButton" : "_offButton");
            visible.onClick.Invoke();
        }

        private static MenuUIManager LogInToMenu(string accountId)
        {
            MenuUIManager menu = MenuScene.Build();
            MenuScene.LogIn(menu, accountId);
            return menu;
        }

        // A Ubisoft account of its own (the Playground stand-in signs it in).
        private static string NewAccount()
        {
            return "n" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        // The notification page as the settings column opens it, with its switches.
        private static Dictionary<string, SwitchButton> OpenNotifications(MenuUIManager menu)
        {
            ((MainMenuColumn)GetField(menu, "_mainMenuColumn")).SettingsButtonClickedEvent.Invoke();
            ((SettingSelectorColumn)GetField(menu, "_settingSelectorColumn")).NotificationsButtonClickedEvent.Invoke();
            NotificationsBody body = (NotificationsBody)GetField(menu, "_notificationsBody");
            Dictionary<string, SwitchButton> switches = new Dictionary<string, SwitchButton>();
            foreach (string field in new string[] { "_dailyQuestSwitch", "_friendRequestSwitch", "_newsSwitch", "_otherSwitch", "_seasonResetSwitch" })
            {
                switches[field] = (SwitchButton)GetField(body, field);
            }
            return switches;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        private static void SetField(object target, string name, object value)
        {
            FindField(target.GetType(), name).SetValue(target, value);
        }

        private static object GetField(object target, string name)
        {
            return FindField(target.GetType(), name).GetValue(target);
        }
    }
}
