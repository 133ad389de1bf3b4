/*
 * Marks the inspector-assigned overview button as selected once, when Unity calls Start on this
 * column.
 */
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public class WardRobeColumn : LeftColumn
	{
		#region INSPECTOR
		[SerializeField]
		private BasicMenuButton _overviewButton;
		#endregion

		#region UNITY_METHODS
		private void Start()
		{
			_overviewButton.Select();
		}
		#endregion
	}
}
