// The start: the engine's part and no more. It points the engine stand-in's folders at a run folder, starts the
// backend stand-in on 127.0.0.1 serving the data folder (its profiles kept under the run folder), points Config at it
// (its RCG_* settings), builds the boot scene's objects and steps frames: GameFlow asks for the Menu scene, which the
// engine stand-in loads (example/MenuScene.cs), until the menu shows its login panel, or, when a saved login logs in
// by itself, the main menu or the question that the game asks first.
//   dotnet run --project example/Example.csproj -- [run folder, default ./run] [data folder, default the repository's data/]
//   RABBIDS_BACKEND_PORT  the backend stand-in's port (default: a free port)
// Exit code 0 when the menu shows; 1 when a step failed (GameFlow's error popup) or on timeout.
using System;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Backend;
using Boot;
using UnityEngine;

namespace Example
{
    public class Program
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        public static int Main(string[] args)
        {
            string runFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "run");
            string dataFolder = args.Length > 1 ? Path.GetFullPath(args[1]) : LocalServices.FindDataFolder(AppContext.BaseDirectory, Directory.GetCurrentDirectory());
            if (dataFolder == null)
            {
                Console.Error.WriteLine("No data folder found: give it as the second argument.");
                return 1;
            }

            LocalServices.SetEnginePaths(runFolder, dataFolder);
            BackendServer backend = LocalServices.StartBackend(LocalServices.BackendPort(), dataFolder, runFolder);
            try
            {
                LocalServices.PointConfigAt(backend);
                Console.WriteLine("Backend stand-in: " + backend.BaseUrl + " serving " + dataFolder);
                Console.WriteLine("Engine folders: " + runFolder);

                BootScene scene = BootScene.Build();
                bool done = scene.Run(Timeout, PrintMessage);
                Console.WriteLine("Downloaded: " + LocalServices.Downloads(backend, 0, "data/v1/download/").Count + " data file(s), "
                    + LocalServices.Downloads(backend, 0, "assetbundles/").Count + " asset bundle(s)");
                if (done)
                {
                    Console.WriteLine("Next scene: " + EngineLoop.RequestedScene);
                    return ShowMenu() ? 0 : 1;
                }
                if (scene.ErrorMessage != null)
                {
                    Console.WriteLine("Step failure: " + scene.ErrorMessage);
                }
                else
                {
                    Console.WriteLine("Timeout while showing: " + scene.LoadingMessage);
                }
                return 1;
            }
            finally
            {
                backend.Stop();
            }
        }

        // Steps the Menu scene until it shows its login panel, or, with a saved login, the main menu or a question.
        private static bool ShowMenu()
        {
            bool savedLogin = AutoLogin.GetAutoLoginData() != null;
            string shown = null;
            BootScene.StepUntil(delegate
            {
                GenericPopup question = UnityEngine.Object.FindObjectOfType<GenericPopup>();
                if (savedLogin && question != null)
                {
                    shown = "the question \"" + question.transform.Find("_content").GetComponent<TMPro.TextMeshProUGUI>().text + "\" to " + Menu.PlayerName;
                }
                else if (savedLogin && UnityEngine.Object.FindObjectOfType<MainMenuColumn>() != null)
                {
                    shown = "the main menu of " + Menu.PlayerName;
                }
                else if (!savedLogin && UnityEngine.Object.FindObjectOfType<LoginPanel>() != null)
                {
                    shown = "the login panel";
                }
                return shown != null;
            }, Timeout);
            Console.WriteLine(shown != null ? "Menu: " + shown : "Timeout while loading the menu");
            return shown != null;
        }

        private static void PrintMessage(string message)
        {
            Console.WriteLine("[GameFlow] " + message);
        }
    }
}
