/*
 * Event arguments that carry a Uplay id, username and Vallara ticket through plain get/set
 * properties. The constructor passes fixed values (0 and two nulls) to the NodeProfileEventArgs
 * base, and callers fill the three properties after construction.
 */
using System.Collections.Generic;
using FullSerializer;

namespace Assets.Scripts.NetworkClasses
{
	public class UbiserviceLoginInfos : NodeProfileEventArgs
	{
		private string _uplayId;

		private string _uplayUsername;

		private string _vallaraTicket;

		public string UplayId
		{
			get
			{
				return _uplayId;
			}
			set
			{
				_uplayId = value;
			}
		}

		public string UplayUsername
		{
			get
			{
				return _uplayUsername;
			}
			set
			{
				_uplayUsername = value;
			}
		}

		public string VallaraTicket
		{
			get
			{
				return _vallaraTicket;
			}
			set
			{
				_vallaraTicket = value;
			}
		}

		/// <summary>
		/// The cast fixes which base constructor overload the bare null argument matches.
		/// </summary>
		public UbiserviceLoginInfos()
			: base(0, null, (Dictionary<string, fsData>)null)
		{
		}
	}
}
