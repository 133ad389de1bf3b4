/*
 * Holds a login choice and credentials as private fields marked for both FullSerializer and Unity
 * serialization. The serializers read and write the fields themselves, so the property wrappers
 * play no part in saving or loading. The properties pass values through unchanged.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class LoginInfos
	{
		/// <summary>
		/// The two flags are independent booleans. Nothing here stops both from being set, or
		/// requires mail and password when neither is set.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private bool _useAnonymous;

		[fsProperty]
		[SerializeField]
		private bool _usePlayground;

		[fsProperty]
		[SerializeField]
		private string _mailAddress;

		[fsProperty]
		[SerializeField]
		private string _password;

		public bool UseAnonymous
		{
			get
			{
				return this._useAnonymous;
			}
			set
			{
				this._useAnonymous = value;
			}
		}

		public bool UsePlayground
		{
			get
			{
				return this._usePlayground;
			}
			set
			{
				this._usePlayground = value;
			}
		}

		public string MailAddress
		{
			get
			{
				return this._mailAddress;
			}
			set
			{
				this._mailAddress = value;
			}
		}

		public string Password
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
			}
		}
	}
}
