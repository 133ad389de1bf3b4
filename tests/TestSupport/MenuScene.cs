// The Menu scene that the boot flow loads (example/MenuScene.cs), and a player's way through it.
using System;
using System.Collections.Generic;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public static class MenuScene
    {
        // After the boot flow, which loads the Menu scene (example/MenuScene.cs): stepped until the menu has made its
        // login panel.
        public static MenuUIManager Build()
        {
            MenuUIManager menu = UnityEngine.Object.FindObjectOfType<MenuUIManager>();
            Assert.NotNull(menu);
            Assert.True(GameTest.StepUntil(delegate { return MatchScene.GetField(menu, "_loginPanel") != null; }), "the menu did not load");
            return menu;
        }

        // A login as a player of this build logs in: the Ubisoft account signed in on the device (the Playground
        // stand-in; the same id is the same player), the login panel's Uplay button, to the main menu.
        public static void LogIn(MenuUIManager menu, string accountId)
        {
            PlaygroundInitializer.SignInAccount(accountId, accountId, false);
            LoginPanel panel = (LoginPanel)MatchScene.GetField(menu, "_loginPanel");
            Assert.True(GameTest.StepUntil(delegate { return MsdkHandler.Instance.IsMsdkInitDone; }), "no MSDK");
            Assert.True(panel.UplayButton.gameObject.activeSelf && !panel.LoginButton.gameObject.activeSelf);
            panel.UplayButton.onClick.Invoke();
            ToMainMenu(menu);
        }

        // A guest's login: "Play without account", the EULA popup's checkboxes ticked and its accept button, to the
        // main menu.
        public static void LogInAsGuest(MenuUIManager menu)
        {
            ((LoginPanel)MatchScene.GetField(menu, "_loginPanel")).CloseButton.onClick.Invoke();
            Boot.BootScene.StepFrame();
            EulaPopup eula = UnityEngine.Object.FindObjectOfType<EulaPopup>();
            Assert.False(eula.CloseButton.interactable);
            foreach (EulaModule module in eula.GetComponentsInChildren<EulaModule>())
            {
                ((Button)MatchScene.GetField(module, "_checkboxButton")).onClick.Invoke();
            }
            Assert.True(eula.CloseButton.interactable);
            eula.CloseButton.onClick.Invoke();
            ToMainMenu(menu);
        }

        // After a login: the debug build's question whether to skip the tutorial answered yes, stepped until the main
        // menu shows.
        public static void ToMainMenu(MenuUIManager menu)
        {
            Assert.True(GameTest.StepUntil(delegate { return State(menu) == EMenuState.MainMenu || UnityEngine.Object.FindObjectOfType<GenericPopup>() != null; }), "no login");
            if (UnityEngine.Object.FindObjectOfType<GenericPopup>() != null)
            {
                UnityEngine.Object.FindObjectOfType<GenericPopup>().ConfirmButton.onClick.Invoke();
            }
            Assert.True(GameTest.StepUntil(delegate { return State(menu) == EMenuState.MainMenu; }), "no main menu");
        }

        // Runs the player's actions and gives the exceptions and errors logged meanwhile.
        public static List<string> Logged(Action actions)
        {
            List<string> logged = new List<string>();
            Application.LogCallback onLog = delegate (string condition, string stackTrace, LogType type)
            {
                if (type == LogType.Exception || type == LogType.Error)
                {
                    logged.Add(type + ": " + condition);
                }
            };
            Application.logMessageReceived += onLog;
            try
            {
                actions();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            return logged;
        }

        public static EMenuState State(MenuUIManager menu)
        {
            return (EMenuState)MatchScene.GetField(menu, "_currentState");
        }
    }
}
