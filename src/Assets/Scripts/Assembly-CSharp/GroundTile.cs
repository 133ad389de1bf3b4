/*
 * Controls one board tile: its highlight colour and alpha, selection texture and scale, whether
 * its collider takes input, a range marker, and any trap model placed on it. A selectable state is
 * always recorded even when DisableInteractionPermanently has locked the collider off, so
 * ReleaseLockedInteraction can restore it. Traps are built from loaded prefabs, and OnPlayerEnter
 * and OnPlayerExit switch the trap's transparency for the matching local or remote player.
 */
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Mono.AssetsLoading;
using UnityEngine;
namespace Assets.Scripts.Mono.Session
{
	public class GroundTile : MonoBehaviour
	{
		private bool _isSelected;
		public bool IsReachable { get; private set; }
		public Texture2D UnselectedTileTexture;
		public Texture2D SelectedTileTexture;
		public GameObject Target;
		private Collider _collider;
		private bool _lockColliderState;
		private bool _requestedSelectableState;
		private GraphicTrap _trap;
		private GameObject _trapFx;
		private void Awake()
		{
			// The collider starts disabled, so the tile takes no input until HighLight asks for it
			// to be selectable.
			_collider = GetComponent<Collider>();
			_collider.enabled = false;
			_lockColliderState = false;
			_requestedSelectableState = false;
		}
		private void OnDestroy()
		{
			UnselectedTileTexture = null;
			SelectedTileTexture = null;
			// Reading renderer.material gives this tile its own material instance, which has to be
			// destroyed here.
			Renderer component = GetComponent<Renderer>();
			if (component != null && component.material != null)
			{
				Object.Destroy(component.material);
			}
		}
		public bool IsSelected()
		{
			return _isSelected;
		}
		public void SetSelected(bool on)
		{
			if (_isSelected != on)
			{
				_isSelected = on;
				// Texture, 1.25 scale tween and blop animation change together, and only when the
				// state actually changes.
				SetTileTexture(on);
				PlayHighlightTween(on);
				if (on)
				{
					GetComponent<Animation>().Play("GroundTileBlop");
				}
				else
				{
					GetComponent<Animation>().Stop("GroundTileBlop");
				}
			}
		}
		public void DisableInteractionPermanently()
		{
			_collider.enabled = false;
			_lockColliderState = true;
		}
		public void ReleaseLockedInteraction()
		{
			_lockColliderState = false;
			// Reapplies the reachable highlight with the alpha already on the material, then the
			// last requested selectable state.
			SetHighlight(IsReachable, GetComponent<Renderer>().material.GetColor("_Color").a);
			SetSelectable(_requestedSelectableState);
		}
		private void SetSelectable(bool on)
		{
			// Recorded before the lock check so a release can reapply it; the texture is always
			// reset to the unselected one here.
			_requestedSelectableState = on;
			SetTileTexture();
			if (!_lockColliderState)
			{
				_collider.enabled = on;
			}
		}
		private void SetTileTexture(bool selected = false)
		{
			GetComponent<Renderer>().material.SetTexture("_MainTex", selected ? SelectedTileTexture : UnselectedTileTexture);
		}
		public void HighLight(float alpha, bool selectable)
		{
			SetHighlight(true, alpha);
			SetSelectable(selectable);
		}
		public void Unlight(float alpha)
		{
			SetHighlight(false, alpha);
			SetSelectable(false);
		}
		private void SetHighlight(bool on, float alpha)
		{
			// A locked tile with its collider off is drawn in the unlit colour even when
			// highlighted, but still counts as reachable.
			bool unlit = !on || (_lockColliderState && !_collider.enabled);
			Color color = (unlit ? GraphicDataBank.Instance.GroundTileColors.UnlightColor : GraphicDataBank.Instance.GroundTileColors.HighlightColor);
			color.a = alpha;
			GetComponent<Renderer>().material.SetColor("_Color", color);
			IsReachable = on;
			// Losing the highlight also clears any selection.
			if (!on && _isSelected)
			{
				SetSelected(false);
			}
		}
		/// <summary>
		/// Shows the selected texture and full highlight without changing the selected flag or the
		/// collider.
		/// </summary>
		public void HighlightForCurrentPlayer()
		{
			SetTileTexture(true);
			SetHighlight(true, 1f);
		}
		private void PlayHighlightTween(bool on)
		{
			ScaleTo(on ? 1.25f : 1f);
		}
		private void ScaleTo(float scale)
		{
			iTween.ScaleTo(base.gameObject, new Vector3(scale, scale, scale), 0.5f);
		}
		public void ShowRange(bool animate)
		{
			Target.SetActive(true);
			Animation[] componentsInChildren = Target.GetComponentsInChildren<Animation>();
			Animation[] array = componentsInChildren;
			foreach (Animation animation in array)
			{
				if (animate)
				{
					animation.Play();
				}
				else
				{
					animation.Stop();
				}
			}
		}
		public void HideRange()
		{
			Target.SetActive(false);
		}
		public void SetTrapped(bool local)
		{
			InstantiateTrap(local);
			InstantiateTrapFx(local);
			_trap.SetTransparent(true);
			SoundManager.Instance.PlaySound(GameSound.GameSessionTrapInstalled);
		}
		public void MakeTrapExplode()
		{
			RemoveTrap(true);
			// The switch is set on this tile's object and no sound is played here.
			SoundManager.Instance.SetSwitch("WeaponType", VisualDamageType.Mine.ToString(), base.gameObject);
		}
		public void MakeTrapVanish()
		{
			RemoveTrap(false);
			SoundManager.Instance.PlaySound(GameSound.GameSessionTrapDisappeared);
		}
		private void InstantiateTrap(bool local)
		{
			GraphicTrap graphicTrap = AssetLoadingUtilities.LoadTrapBoxPrefab();
			if (graphicTrap != null)
			{
				_trap = Object.Instantiate(graphicTrap);
				_trap.transform.SetParentAsOrigin(base.transform);
				_trap.SetTrapVersion(local);
			}
		}
		private void InstantiateTrapFx(bool local)
		{
			GameObject gameObject = AssetLoadingUtilities.LoadTrapFxPrefab(local);
			if (gameObject != null)
			{
				_trapFx = Object.Instantiate(gameObject);
				_trapFx.transform.SetParentAsOrigin(base.transform);
			}
		}
		private void RemoveTrap(bool explode)
		{
			PlayTrapRemovalFx(explode);
			DestroyTrap();
			DestroyTrapFx();
		}
		private void PlayTrapRemovalFx(bool explode)
		{
			AutonomousFx original = AssetLoadingUtilities.LoadTrapRemovalFxPrefab(explode);
			AutonomousFx autonomousFx = Object.Instantiate(original);
			autonomousFx.transform.SetParentAsOrigin(base.transform);
			autonomousFx.PlayFx();
		}
		private void DestroyTrap()
		{
			if (_trap != null)
			{
				Object.Destroy(_trap.gameObject);
			}
			// Cleared even when the instance is already gone.
			_trap = null;
		}
		private void DestroyTrapFx()
		{
			if (_trapFx != null)
			{
				Object.Destroy(_trapFx);
			}
			_trapFx = null;
		}
		public void OnPlayerEnter(bool local)
		{
			// Only a trap whose locality matches the player's reacts: transparent while that
			// player stands on the tile, opaque again on exit.
			if (_trap != null && _trap.IsLocal == local)
			{
				_trap.SetTransparent(true);
			}
		}
		public void OnPlayerExit(bool local)
		{
			if (_trap != null && _trap.IsLocal == local)
			{
				_trap.SetTransparent(false);
			}
		}
	}
}
