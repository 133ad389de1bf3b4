/*
 * Fills the two serialized TextMeshPro labels with a reward's name and description, overwriting
 * both on each SetTexts call.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
	public class FuryRewardZoomModule : MonoBehaviour
	{
		#region DESIGN
		[SerializeField]
		private TextMeshProUGUI _name;
		[SerializeField]
		private TextMeshProUGUI _description;
		#endregion		
		
		public void SetTexts(string name, string desc)
		{
			_name.text = name;
			_description.text = desc;
		}
	}
}
