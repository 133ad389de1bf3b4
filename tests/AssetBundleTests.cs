using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.NetworkClasses;
using Boot;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AssetBundleTests : GameTest
    {
        private static string ServedBundleFolder
        {
            get { return Path.Combine(ServedDataFolder, "AssetBundles", AssetLoadingUtilities.GetPlatformName()); }
        }

        // Runs the boot flow until it asks for the next scene or a step fails; the error popup's text, null when none.
        private static string RunBootFlowToTheEnd()
        {
            BootScene scene = BootScene.Build();
            scene.Run(Timeout, null);
            return scene.ErrorMessage;
        }

        [Fact]
        public void TheBundlePatchDownloadsTheBundlesAndTheManifestApprovesThem()
        {
            int start = Backend.RequestLog.Count;
            RunBootFlow();

            List<string> downloaded = Downloads(start, "assetbundles/" + BuildInfo.VERSION + "/" + AssetLoadingUtilities.GetPlatformName() + "/");
            Assert.Contains("manifest.json", downloaded);
            Assert.Contains("cards", downloaded);
            PatchManifest manifest = new PatchManifest();
            manifest.InitializeFromFile(AssetLoadingUtilities.GetPatchDirectory());
            Assert.True(manifest.IsBundlePatched("cards"));
            Assert.Equal(Security.digestBytes(File.ReadAllBytes(Path.Combine(ServedBundleFolder, "cards"))), manifest.GetBundleHash("cards"));
            IntegrityChecker checker = new IntegrityChecker();
            checker.Init();
            Assert.True(checker.Approve());
            // the loaded bundles give the assets the cards are drawn with, by their type
            Assert.Equal("Card2D_Layout_Special_Foil", AssetLoadingUtilities.LoadCard2DLayoutFoilMaterial(CardType.Colorless).name);
            Assert.NotNull(AssetLoadingUtilities.LoadCardTextureLayout(CardType.Weapon, true));
            Assert.NotNull(AssetLoadingUtilities.LoadCardRarityIconsSpriteSheet());
        }

        [Fact]
        public void APatchedBundleThatDoesNotMatchTheManifestFailsTheStep()
        {
            File.AppendAllText(Path.Combine(ServedBundleFolder, "cards"), "\n");

            string error = RunBootFlowToTheEnd();

            Assert.Equal(Strings.Get(StringID.MESSAGE_WARNING_GAME_DATA_INTEGRITY), error);
            Assert.Null(EngineLoop.RequestedScene);
            Assert.Equal(File.ReadAllBytes(Path.Combine(ServedBundleFolder, "cards")), File.ReadAllBytes(Path.Combine(AssetLoadingUtilities.GetPatchDirectory(), "cards")));
        }

        [Fact]
        public void ABundleThatFailsToLoadFailsTheStepInsteadOfWaitingForIt()
        {
            File.Delete(Path.Combine(ServedBundleFolder, "loading"));

            string error = RunBootFlowToTheEnd();

            Assert.Equal(Strings.Get(StringID.ERROR_MSG_CARD_INITIALIZATION), error);
        }

        [Fact]
        public void ABundleTheServerNoLongerHasIsRemovedFromThePatchFolder()
        {
            string stale = Path.Combine(AssetLoadingUtilities.GetPatchDirectory(), "oldbundle");
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "{}");

            RunBootFlow();

            Assert.False(File.Exists(stale));
        }

        [Fact]
        public void MaintenanceAndAVersionMismatchFailTheStepWithTheirMessages()
        {
            try
            {
                Backend.BundleCheckInMaintenance = true;
                Assert.Equal("The servers are in maintenance. Please come back later.", RunBootFlowToTheEnd());
                ResetEngine();

                Backend.BundleCheckInMaintenance = false;
                Backend.BundleVersion = BuildInfo.VERSION + "_next";
                Assert.Equal("A new version of the game is available. Please update the game.", RunBootFlowToTheEnd());
                Assert.Null(EngineLoop.RequestedScene);
                Assert.Empty(Directory.GetFiles(AssetLoadingUtilities.GetPatchDirectory()));
            }
            finally
            {
                Backend.BundleCheckInMaintenance = false;
                Backend.BundleVersion = null;
            }
        }
    }
}
