/*
 * Loads game data as one step of the game flow. On enable it loads the data tables, the string
 * table and the config, then starts the asset bundle manager. When the manager is ready it
 * requests ten bundles and counts the completions down. When the last one arrives, it prepares
 * card graphics, spawns a loading screen that survives scene loads, and reports the step complete.
 * Any error reports failure, and OnFailure shuts the bundle manager down.
 */
using UnityEngine;

using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Components;

namespace Assets.Scripts.Mono
{
    public class DataLoader : GameFlowStep
    {
        /// <summary>
        /// Number of outstanding bundle loads. It must equal the number of LoadAssetBundle calls
        /// below.
        /// </summary>
        int _bundlesCountToLoad;

        public DataLoader() { }

        //
        // MonoBehaviour lifecycle
        //
        void OnEnable()
        {
            StepMessage(Strings.Get(StringID.INFO_MSG_INITIALIZING_GAME_DATA));

            // iniciamos el database
            Globals.LoadCardsDatabase();
            Globals.LoadCharacterClasses();
            Globals.LoadBasicDecks();
            Globals.LoadTasksDatabase();
            Globals.LoadCraftDatas();
            Strings.InitStringTable();
            // The bundle manager is started only after all of these loaders have returned, and its
            // callback carries the rest of the step.
            GameConfigProcessor.Init();
      
            // iniciamos el game manager de los bundles.
            AssetBundleManager.Initialize(AssetBundleManagerInitializedHandler);
        }

        /// <summary>
        /// Failure hook of the flow step; shuts the bundle manager down.
        /// </summary>
        public override void OnFailure()
        {
            AssetBundleManager.Shutdown();
        }

        //
        // AssetBundleManager event handlers
        //
        void AssetBundleManagerInitializedHandler(LoadAssetCallbackArgs args)
        {
            // On a manifest error, no bundle is requested and the step reports failure.
            if (!args.Error)
            {
                StepMessage(Strings.Get(StringID.INFO_MSG_LOADING_CARD));
                // Set before any request is made, so a callback that completes at once still
                // counts down from 10.
                _bundlesCountToLoad = 10;
                AssetBundleManager.LoadAssetBundle(EAssetBundle.genspritesheet01, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.genspritesheet02, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.genspritesheet03, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.genspritesheet04, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.genspritesheet05, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.genspritesheet06, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.cards, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.player, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.characterscommon, AssetBundleLoaded);
                AssetBundleManager.LoadAssetBundle(EAssetBundle.loading, AssetBundleLoaded);
            }
            else
            {
                NotifyStepFailure(Strings.Get(StringID.ERROR_MSG_GAME_DATA_INITIALIZATION));
                Debug.LogErrorFormat("Cannot load bundle manifest: {0} - {1}", args.BundleName, args.AssetName);
            }
        }

        /// <summary>
        /// Each successful load decrements the counter. A failed load does not decrement it, so
        /// completion cannot fire, and each failing bundle reports failure separately.
        /// </summary>
        void AssetBundleLoaded(LoadAssetBundleCallbackArgs args)
        {
            if (!args.Error) {
                // Prefix decrement: after nine successes the counter is 1, and the tenth success
                // makes it 0. Only that single call runs the setup below.
                if(--_bundlesCountToLoad == 0) {
                    // Usando los bundles cargados, iniciamos las texturas que necesitamos para la visualizacion de las cartas
                    GraphicCard.LoadRarityIcons();
                    GraphicCard2d.LoadMaterials();
                    RankWidget.LoadSpriteSheet();

                    // Instantiate the LoadingScreen prefab
                    InstantiateLoadingScreen();

                    // done with this flowstep cascading to the next
                    NotifyStepComplete();
                }
            }
            else {
                NotifyStepFailure(Strings.Get(StringID.ERROR_MSG_CARD_INITIALIZATION));
                Debug.LogErrorFormat("Cannot load bundle: {0}", args.BundleName);
            }
        }

        /// <summary>
        /// Loads the loading-screen prefab, instantiates it and keeps it across scene loads. The
        /// loading bundle is released only after Instantiate, so the prefab is used while its
        /// bundle is still loaded.
        /// </summary>
        void InstantiateLoadingScreen()
        {
            var prefab = AssetLoadingUtilities.LoadLoadingScreenPrefab();

            var loadingScreenGO = Instantiate(prefab);

            DontDestroyOnLoad(loadingScreenGO.gameObject);

            AssetBundleManager.ReleaseBundle(EAssetBundle.loading);
        }
    }
}
