/*
 * Swaps a trap's skinned mesh between opaque and transparent materials, choosing the player or
 * opponent pair by ownership; SetTrapVersion must run before SetTransparent, since both chosen
 * material fields start unset.
 */
using UnityEngine;
namespace Assets.Scripts.Mono.Session
{
	public class GraphicTrap : MonoBehaviour
	{
		[SerializeField]
		private SkinnedMeshRenderer _renderer;
		[SerializeField]
		private Material _playerMaterial;
		[SerializeField]
		private Material _opponentMaterial;
		[SerializeField]
		private Material _playerTransparentMaterial;
		[SerializeField]
		private Material _opponentTransparentMaterial;
		private Material _regularMaterial;
		private Material _transparentMaterial;
		private bool _isLocal;
		public bool IsLocal
		{
			get
			{
				return _isLocal;
			}
		}
		public void SetTrapVersion(bool local)
		{
			_isLocal = local;
			_regularMaterial = (local ? _playerMaterial : _opponentMaterial);
			_transparentMaterial = (local ? _playerTransparentMaterial : _opponentTransparentMaterial);
		}
		public void SetTransparent(bool transparent)
		{
			// Uses sharedMaterial, so the serialized material asset is assigned directly rather
			// than a per-renderer copy.
			_renderer.sharedMaterial = (transparent ? _transparentMaterial : _regularMaterial);
		}
	}
}
