/*
 * Attaches a click listener to each costume button whenever the body is enabled, and clears the
 * buttons' runtime listeners when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class ShopCostumeBody : RightBody
	{
		[SerializeField]
		private Button[] _costumeButtons;

		#region Unity callbacks

		private void OnEnable()
		{
			for (var index = 0; index < _costumeButtons.Length; ++index)
			{
				var btn = _costumeButtons[index];
				// btn is declared in the loop body, so each lambda captures its own button.
				btn.onClick.AddListener(() => CostumeButtonHandler(btn));
			}
		}

		private void OnDisable()
		{
			for (var index = 0; index < _costumeButtons.Length; ++index)
			{
				_costumeButtons[index].onClick.RemoveAllListeners();
			}
		}

		#endregion

		private void CostumeButtonHandler(Button btn)
		{
		}
	}
}
