/*
 * Callback that receives a LoadAssetCallbackArgs and returns nothing.
 */
namespace Assets.Scripts.Mono.AssetsLoading
{
    public delegate void LoadAssetDlg(LoadAssetCallbackArgs args);
}
