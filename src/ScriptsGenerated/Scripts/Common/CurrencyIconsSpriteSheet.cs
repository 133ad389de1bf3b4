/*
 * Serves gold-currency sprites, which are assigned in the Inspector, by string id. The lookup
 * dictionary is built lazily on the first Get call rather than at load time. Lookups are
 * case-sensitive, since the dictionary uses its default comparer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mono.SpriteSheetsHolders.Menus
{
	public class CurrencyIconsSpriteSheet : MonoBehaviour
	{
		[SerializeField]
		private Sprite _goldXS;
		[SerializeField]
		private Sprite _goldS;
		[SerializeField]
		private Sprite _goldM;
		[SerializeField]
		private Sprite _goldL;
		[SerializeField]
		private Sprite _goldXL;
		[SerializeField]
		private Sprite _goldXXL;

		private Dictionary<string, Sprite> _map;

		private void Init ()
		{
			_map = new Dictionary<string, Sprite>();
			_map.Add( "gold_xs", _goldXS );
			_map.Add( "gold_s", _goldS );
			_map.Add( "gold_m", _goldM );
			_map.Add( "gold_l", _goldL );
			_map.Add( "gold_xl", _goldXL );
			_map.Add( "gold_xxl", _goldXXL );
		}

		public Sprite Get ( string id )
		{
			if ( _map == null )
			{
				Init();
			}

			Sprite foundSprite = null;
			// An unknown id logs an error and returns null instead of throwing.
			if ( !_map.TryGetValue( id, out foundSprite ) )
			{
				Debug.LogError( "Couldn't find the icon '" + id + "'." );
			}

			return foundSprite;
		}
	}
}
