/*
 * Callback that receives the finished LoadAssetBundleOperation and returns nothing.
 */
namespace Assets.Scripts.Mono.AssetsLoading
{
    public delegate void LoadBundleCompleteDlg(LoadAssetBundleOperation args);
}
