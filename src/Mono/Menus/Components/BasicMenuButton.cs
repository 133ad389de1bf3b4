/*
 * Menu button that switches between selected and unselected sprites, can be locked, and can size
 * an optional background behind its sub-buttons. Locking disables the Button and shows a lock
 * object. Presses on a locked button are reported through LockDownEvent and LockUpEvent, which
 * exist only after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class BasicMenuButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

		#region Fields

		[SerializeField] private Sprite _selectedSprite;
		[SerializeField] private Sprite _unselectedSprite;
		[SerializeField] private GameObject _lockObject;
		[SerializeField] private Image _subButtonsBackground;

		private Image _image;
		private Button _button;

		#endregion

		#region Accessors
		public UnityEvent LockDownEvent { get; private set; }
		public UnityEvent LockUpEvent { get; private set; }

		public bool IsSelected { get; private set; }

		public Button Btn
		{
			get { return _button; }
		}

		#endregion

		#region Unity Methods

		private void Awake()
		{
			_button = GetComponent<Button>();
			if (_button == null)
			{
				Debug.LogError(name + " does not have any component of Type Button", gameObject);
			}

			// With no Image on this object it uses the Button's target graphic; Select, Unselect
			// and the background sizing all read _image.
			_image = GetComponent<Image>();
			if (_image == null)
			{
				if (_button != null)
					_image = _button.image;
				else
				{
					Debug.LogError(name + " does not have any component of Type Image", gameObject);
				}
			}

			LockDownEvent = new UnityEvent();
			LockUpEvent = new UnityEvent();
		}

		protected virtual void OnDestroy()
		{
			_selectedSprite = null;
			_unselectedSprite = null;
			if (_subButtonsBackground != null)
				_subButtonsBackground.sprite = null;
			_subButtonsBackground = null;
		}

		#endregion

		#region Public Methods

		public void Select()
		{
			IsSelected = true;
			if (_selectedSprite != null) _image.sprite = _selectedSprite;
		}

		public virtual void Unselect()
		{
			IsSelected = false;
			if (_unselectedSprite != null) _image.sprite = _unselectedSprite;
			if (_subButtonsBackground != null)
				_subButtonsBackground.gameObject.SetActive(false);
		}

		public virtual void Lock()
		{
			// Disabling the Button component stops onClick, but this MonoBehaviour still receives
			// pointer events, so presses on a locked button can still raise the lock events.
			_button.enabled = false;
			if (_lockObject != null)
				_lockObject.SetActive(true);
		}

		public virtual void Unlock()
		{
			_button.enabled = true;
			if (_lockObject != null)
				_lockObject.SetActive(false);
		}

		public bool IsLocked
		{
			get
			{
				// When a lock object is assigned, its active state decides; otherwise a disabled
				// Button counts as locked.
				return (_lockObject != null) ? _lockObject.activeSelf : !_button.enabled;
			}
		}

		public void ComputeSubButtonsBackground(int subBtnsCount, float spaceBtw)
		{
			if (_subButtonsBackground == null)
				return;

			// A count of zero or less hides the background and leaves its size unchanged.
			_subButtonsBackground.gameObject.SetActive(subBtnsCount > 0);

			if (!_subButtonsBackground.gameObject.activeSelf)
				return;

			// The height covers the sub-buttons, the gaps between them, the vertical distance from
			// this button to the background and a fixed 20 margin; for example 3 sub-buttons of
			// height 100 with spacing 10 and distance 50 give 300 + 20 + 50 + 20 = 390.
			float height = _image.rectTransform.sizeDelta.y * subBtnsCount +
						  spaceBtw * (subBtnsCount - 1) +
						  Mathf.Abs(_image.transform.position.y - _subButtonsBackground.transform.position.y) +
						  20.0f;

			_subButtonsBackground.rectTransform.sizeDelta = new Vector2(_subButtonsBackground.rectTransform.sizeDelta.x, height);
		}
		#endregion

		#region EventSystem Methods
		public void OnPointerDown(PointerEventData eventData)
		{
			if (IsLocked)
			{
				LockDownEvent.Invoke();
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (IsLocked)
			{
				LockUpEvent.Invoke();
			}
		}
		#endregion
	}
}
