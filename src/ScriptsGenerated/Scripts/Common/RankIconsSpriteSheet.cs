/*
 * Maps a zero-based rank to an Inspector-assigned sprite. The valid range is whatever array length
 * was serialized, 0–15 by default. Out-of-range ranks log an error and return null.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.SpriteSheetsHolders.Common
{
	public class RankIconsSpriteSheet : MonoBehaviour
	{
		[SerializeField]
		private Sprite[] _icons = new Sprite[16];

		public Sprite GetIcon(int rank)
		{
			if (rank < 0 || rank >= _icons.Length)
			{
				Debug.LogErrorFormat("RankIconsSpriteSheet - Cannot get the icon for rank {0}", rank.ToString());
				return null;
			}
			return _icons[rank];
		}
	}
}
