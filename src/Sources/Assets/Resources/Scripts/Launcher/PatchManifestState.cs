/*
 * Patch manifest state, Instanciated (0) then Ready (1).
 */
namespace Assets.Scripts.Mono.AssetsLoading
{
	internal enum PatchManifestState
	{
		Instanciated,
		Ready
	}
}
