/*
 * Holds the menu's shared layout parts and exposes them read-only, and also controls toy
 * animations, camera blur and canvas scaling. Awake takes the camera and scaler from the Canvas on
 * the same object. MenuCamera, Height and BlurCameraView therefore depend on Awake having run. Toy
 * control goes through a ToysGenerator looked up on the right body on every access.
 */
using Assets.Scripts.Mono.Menus.Toys;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
	public class MenuSkeleton : MonoBehaviour
	{
		#region INSPECTOR
		[SerializeField]
		private MenuHeader _header;
		[SerializeField]
		private RectTransform _leftColumn;
		[SerializeField]
		private RectTransform _rightBody;
		[SerializeField]
		private Image _background;
		[SerializeField]
		private RectTransform _moduleHelper;
		#endregion
		
		private Camera _menuCamera;
		private CanvasScaler _canvasScaler;

		#region UNITY_METHODS
		private void Awake()
		{
			var canvas = GetComponent<Canvas>();
			_menuCamera = canvas.worldCamera;
			// The returned scaler is kept for Height. If none comes back, Height reports 0.
			_canvasScaler = canvas.EnableBestCanvasScaler(); 
		}
		#endregion

		#region PUBLIC_METHODS
		public void OnAllPrefabsLoaded()
		{
			// Arranges the toy container's sibling index first, then turns front animations on.
			RabbidsAnimationsGenerator.SetupContainerFrontSiblingIndex();
			EnableFrontToys(true);
		}
		#endregion

		#region PROPERTIES
		public MenuHeader Header
		{
			get { return _header; }
		}
		public RectTransform LeftColumn
		{
			get { return _leftColumn; }
		}
		public RectTransform RightBody
		{
			get { return _rightBody; }
		}
		public Camera MenuCamera
		{
			get { return _menuCamera; }
		}
		public Image Background
		{
			get { return _background; }
		}
		public RectTransform ModuleHelper
		{
			get { return _moduleHelper; }
		}
		private ToysGenerator RabbidsAnimationsGenerator
		{
			// Fetched fresh on each access, so the right body needs a ToysGenerator or toy calls
			// fail.
			get { return _rightBody.GetComponent<ToysGenerator>(); }
		}

		public float Height
		{
			get
			{
				if(_canvasScaler != null)
				{
					// Uses the reference resolution, not screen pixels: a 1920x1080 reference
					// yields 1080 on any device.
					return _canvasScaler.referenceResolution.y;
				}

				return 0;
			}
		}
		#endregion

		#region TOYS_ANIMATION_HANDLING
		public void EnableFrontToys(bool on)
		{
			RabbidsAnimationsGenerator.SetEnableFrontAnimations(on);
		}

		public void EnableToys(bool on)
		{
			// Toggles the generator component itself, unlike EnableFrontToys, which passes a flag
			// to it.
			RabbidsAnimationsGenerator.enabled = on;
		}
		#endregion

		#region CAMERA_BLUR
		public void BlurCameraView(bool on)
		{
			var blurFilter = _menuCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
			// The blur is optional. Without a BlurOptimized on the menu camera, the call does
			// nothing.
			if(blurFilter != null)
			{
				blurFilter.enabled = on;
			}
		}
		#endregion
	}
}
