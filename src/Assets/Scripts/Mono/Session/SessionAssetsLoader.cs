/*
 * Loads a session's asset bundles in three separately started batches (HUD, arena, characters) and
 * reports the end of each batch through a callback that takes an error flag. Each Load method
 * prepares the shared state through OnWillStartLoading, requests its bundles and counts them. The
 * per-bundle handlers lower that count, and at zero OnLoadCompleted clears the busy flag and fires
 * the callback. A Load call made while a batch is still running is logged and ignored.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.AssetsLoading;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Session
{
  public class SessionAssetsLoader
  {
    /// <summary>
    /// True only after both counters have dropped from their initial -1 to zero and the HUD handler
    /// has run, so a loader whose arena or character batch was never started reports false.
    /// </summary>
    public bool AreBundlesLoaded { get { return _arenaBundlesToLoad == 0 && _charactersBundlesToLoad == 0 && _hudBundleLoaded; } }
    bool AreClassesDifferent { get { return _player1 != _player2; } }

    readonly CharacterClassType _player1;
    readonly CharacterClassType _player2;
    readonly EArena _arena;
    UnityAction<bool> _loadingCompletedEvent;
    int _charactersBundlesToLoad;
    int _arenaBundlesToLoad;
    bool _hudBundleLoaded;
    bool _isProcessing;
    bool _errorOccured;

    #region Public methods

    public SessionAssetsLoader(CharacterClassType player1, CharacterClassType player2, EArena arena)
    {
      _player1 = player1;
      _player2 = player2;
      _arena = arena;
      _isProcessing = false;
      // -1 marks a batch that has not been started, which keeps AreBundlesLoaded false until that
      // batch has been requested and finished.
      _charactersBundlesToLoad = -1;
      _arenaBundlesToLoad = -1;
      _hudBundleLoaded = false;
    }

    public void LoadHudAssets(UnityAction<bool> onComplete)
    {
      // The callback and error flag are single shared fields, so a running batch blocks a new one;
      // the rejected call never invokes its onComplete.
      if ( _isProcessing )
      {
        UnityEngine.Debug.LogError("SessionAssetsLoader - Attempt to load several assets collections at the same time");
        return;
      }
      OnWillStartLoading(onComplete);
      AssetBundleManager.LoadManualAssetBundle(EAssetBundle.hud, HudBundleLoadedHandler);
    }

    public void ReleaseHudBundle()
    {
      AssetBundleManager.ReleaseBundle(EAssetBundle.hud);
    }

    public void LoadArenaAssets(UnityAction<bool> onComplete)
    {
      if ( _isProcessing )
      {
        UnityEngine.Debug.LogError("SessionAssetsLoader - Attempt to load several assets collections at the same time");
        return;
      }
      OnWillStartLoading(onComplete);
      // Reset to 0, then raised by the bundle count the utility returns; each
      // ArenaBundleLoadedHandler call lowers it, and the call that brings it to 0 ends the batch.
      _arenaBundlesToLoad = 0;
      int totalAssetBundles = 0;
      totalAssetBundles += AssetLoadingUtilities.LoadArenaAssetBundles(_arena, ArenaBundleLoadedHandler);
      _arenaBundlesToLoad += totalAssetBundles;
    }

    public void ReleaseArenaBundles()
    {
      AssetLoadingUtilities.ReleaseArenaBundles(_arena);
    }

    public void LoadCharactersAssets(UnityAction<bool> onComplete)
    {
      if ( _isProcessing )
      {
        UnityEngine.Debug.LogError("SessionAssetsLoader - Attempt to load several assets collections at the same time");
        return;
      }
      OnWillStartLoading(onComplete);
      _charactersBundlesToLoad = 0;
      int totalAssetBundles = 0;
      totalAssetBundles += AssetLoadingUtilities.LoadCharacterGenericAssetBundles(CharacterBundleLoadedHandler);
      totalAssetBundles += AssetLoadingUtilities.LoadCharacterAssetBundles(_player1, CharacterBundleLoadedHandler);
      // Example: if both players share a class, the batch loads the generic bundles plus one class
      // set; different classes add a second set to the count.
      if ( AreClassesDifferent )
      {
        totalAssetBundles += AssetLoadingUtilities.LoadCharacterAssetBundles(_player2, CharacterBundleLoadedHandler);
      }
      _charactersBundlesToLoad += totalAssetBundles;
    }

    public void ReleaseCharactersBundles()
    {
      AssetLoadingUtilities.ReleaseCharacterBundles(_player1, _player2);
    }

    public void UnloadAssets()
    {
      AssetLoadingUtilities.UnloadCharactersAndCardsAssetBundles(_player1, _player2);
      AssetLoadingUtilities.UnloadArenaAssetBundles(_arena);
      AssetBundleManager.UnloadAssetBundle(EAssetBundle.hud);
    }

    #endregion

    #region Private methods

    void OnWillStartLoading(UnityAction<bool> onComplete)
    {
      _errorOccured = false;
      _loadingCompletedEvent = onComplete;
      _isProcessing = true;
    }

    /// <summary>
    /// An error stays recorded until the next OnWillStartLoading, so the callback gets true if any
    /// bundle of the batch failed, not only the last one.
    /// </summary>
    void OnAssetBundleLoaded(bool error, bool complete)
    {
      if ( error )
      {
        _errorOccured = true;
      }
      if ( complete )
      {
        OnLoadCompleted();
      }
    }

    void OnLoadCompleted()
    {
      _isProcessing = false;
      if ( _loadingCompletedEvent != null )
      {
        _loadingCompletedEvent(_errorOccured);
      }
    }

    void HudBundleLoadedHandler(LoadAssetBundleCallbackArgs args)
    {
      // The HUD batch is a single bundle, so its handler always completes the batch.
      _hudBundleLoaded = true;
      OnAssetBundleLoaded(args.Error, true);
    }

    void ArenaBundleLoadedHandler(LoadAssetBundleCallbackArgs args)
    {
      OnAssetBundleLoaded(args.Error, --_arenaBundlesToLoad == 0);
    }

    void CharacterBundleLoadedHandler(LoadAssetBundleCallbackArgs args)
    {
      OnAssetBundleLoaded(args.Error, --_charactersBundlesToLoad == 0);
    }

    #endregion
  }
}
