/*
 * Class body that passes SetClassInfo straight to ClassBodyBase and holds a serialized class image
 * reference.
 */
using Assets.Scripts.DataHolders;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class WardrobeBody : ClassBodyBase
	{
		[SerializeField]
		private Image _classImage;

		public override void SetClassInfo(CharacterClassType classType)
		{
			base.SetClassInfo(classType);
		}
	}
}
