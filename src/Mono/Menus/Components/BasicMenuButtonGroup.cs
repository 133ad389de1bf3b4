/*
 * Makes a list of BasicMenuButtons act like radio buttons: clicking an unlocked button selects it,
 * unselects the previous one and plays a sound. ButtonSelectedAction fires on a new selection, and
 * SelectedButtonTappedAgainAction fires when the current button is clicked again. Start wires the
 * click listeners unless they are already wired, and derived groups can clear and rebuild them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.NetworkClasses;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class BasicMenuButtonGroup : MonoBehaviour {

		#region Fields
		[SerializeField]
		protected List<BasicMenuButton> _buttonsList = new List<BasicMenuButton>();

		private BasicMenuButton _selectedButton;

		private bool _buttonsInitialized;
		#endregion

		#region Accessors
		public UnityAction ButtonSelectedAction { get; set; }
		public UnityAction SelectedButtonTappedAgainAction { get; set; }

		public List<BasicMenuButton> Buttons
		{
			get { return _buttonsList; }
		}

		public BasicMenuButton SelectedButton
		{
			get { return _selectedButton; }
		}
		#endregion

		#region UnityMethods
		private void Awake()
		{
			_buttonsInitialized = false;
		}

		private void Start()
		{
			if (!_buttonsInitialized)
			{
				InitButtonsListeners();
			}
		}
		#endregion

		#region Public Methods

		public void AddButtonToGroup(BasicMenuButton button)
		{
			_buttonsList.Add(button);
			InitButton(button);
		}

		public void DestroyAllButtons()
		{
			// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
			for (var i = _buttonsList.Count - 1; i >= 0; i--)
			{
				Destroy(_buttonsList[i].gameObject);
				_buttonsList.RemoveAt(i);
			}
		}
		#endregion

		/// <summary>
		/// Play validation sound.
		/// </summary>
		private void PlayValidationSound()
		{
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
		}

		#region Protected Methods
		protected void SelectButton(BasicMenuButton button)
		{
			// Passing null while a button is selected only clears the selection and does not raise
			// ButtonSelectedAction.
			if (button != _selectedButton)
			{
				UnSelectButton();
				_selectedButton = button;
				if (_selectedButton != null)
				{
					_selectedButton.Select();

					if (ButtonSelectedAction != null)
					{
						ButtonSelectedAction();
					}
				}
			}
			else
			{
				OnSelectedButtonTapped();
			}
		}

		public void SelectButton(int idx)
		{
			if (_buttonsList.Count == 0)
			{
				Debug.LogErrorFormat("{0} does not have any button in its list!", name);
				return;
			}
			// Out-of-range indexes snap to the ends: with three buttons, 5 selects index 2 and -1
			// selects index 0.
			idx = Mathf.Clamp(idx, 0, _buttonsList.Count - 1);

			SelectButton(_buttonsList[idx]);
		}

		public void UnSelectButton()
		{
			if (_selectedButton != null)
				_selectedButton.Unselect();

			_selectedButton = null;
		}

		private void InitButton(BasicMenuButton button)
		{
			BasicMenuButton myButton = button; // For scoping in delegate

		    // A button that is locked when it is wired gets no click listeners, so
		    // ReInitButtonsListeners must be called after its lock state changes.
		    if (button.IsLocked) return;
		    
		    button.Btn.onClick.AddListener(() => { SelectButton(myButton); });
		    // This listener is added after the selection listener, so the sound plays once the
		    // selection has been updated.
		    button.Btn.onClick.AddListener(PlayValidationSound);
		}
	
		private void InitButtonsListeners()
		{
			foreach (var button in _buttonsList)
			{
				InitButton(button);
			}

			_buttonsInitialized = true;
		}

		protected void ReInitButtonsListeners()
		{
			ClearButtonsListeners();
			InitButtonsListeners();
		}

		protected void ClearButtonsListeners()
		{
			foreach (var button in _buttonsList)
			{
				// RemoveAllListeners drops every listener added at runtime, including ones added
				// outside this group.
				button.Btn.onClick.RemoveAllListeners();
				button.LockDownEvent.RemoveAllListeners();
				button.LockUpEvent.RemoveAllListeners();
			}

			_buttonsInitialized = false;
		}

		private void OnSelectedButtonTapped()
		{
			if (SelectedButtonTappedAgainAction != null)
			{
				SelectedButtonTappedAgainAction();
			}
		}
		#endregion
	}
}
