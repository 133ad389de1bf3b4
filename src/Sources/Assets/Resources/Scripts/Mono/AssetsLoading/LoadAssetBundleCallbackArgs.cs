/*
 * Callback that receives a LoadAssetBundleCallbackArgs and returns nothing.
 */
namespace Assets.Scripts.Mono.AssetsLoading
{
    public delegate void LoadAssetBundleDlg(LoadAssetBundleCallbackArgs args);
}
