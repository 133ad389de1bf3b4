// The Menu scene that the boot flow loads (example/MenuScene.cs), and a player's way through it.
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using UnityEngine;
using Xunit;

namespace Tests
{
    public static class MenuScene
    {
        // After the boot flow, which loads the Menu scene (example/MenuScene.cs): stepped until the menu has made its
        // login panel.
        public static MenuUIManager Build()
        {
            MenuUIManager menu = Object.FindObjectOfType<MenuUIManager>();
            Assert.NotNull(menu);
            Assert.True(GameTest.StepUntil(delegate { return MatchScene.GetField(menu, "_loginPanel") != null; }), "the menu did not load");
            return menu;
        }

        // A login through the menu's login panel, to the main menu.
        public static void LogIn(MenuUIManager menu, string mail, string password)
        {
            LoginPanel panel = (LoginPanel)MatchScene.GetField(menu, "_loginPanel");
            panel.UsernameFieldContent = mail;
            panel.PasswordFieldContent = password;
            panel.LoginButton.onClick.Invoke();
            ToMainMenu(menu);
        }

        // After a login: the debug build's question whether to skip the tutorial answered yes, stepped until the main
        // menu shows.
        public static void ToMainMenu(MenuUIManager menu)
        {
            Assert.True(GameTest.StepUntil(delegate { return State(menu) == EMenuState.MainMenu || Object.FindObjectOfType<GenericPopup>() != null; }), "no login");
            if (Object.FindObjectOfType<GenericPopup>() != null)
            {
                Object.FindObjectOfType<GenericPopup>().ConfirmButton.onClick.Invoke();
            }
            Assert.True(GameTest.StepUntil(delegate { return State(menu) == EMenuState.MainMenu; }), "no main menu");
        }

        public static EMenuState State(MenuUIManager menu)
        {
            return (EMenuState)MatchScene.GetField(menu, "_currentState");
        }
    }
}
