/*
 * Payload types for profile commands: an empty ProfileCommand base and one subclass per operation.
 * Each subclass holds private fields marked for both FullSerializer (fsProperty) and Unity
 * serialization (SerializeField), exposed through plain get/set properties. None of the types has
 * logic. A sender fills the properties, and the serializers write the underscored field names. The
 * debug and logout commands carry no data. The account commands carry credentials and
 * Uplay/Vallara identifiers, and migration adds a Force flag. Load carries lock and history flags,
 * the deck commands carry a DeckHolder or a deck Guid, and the trade commands carry product,
 * purchase and transaction ids.
 */
using System;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	/// <summary>
	/// Empty base type that every command below derives from.
	/// </summary>
	[Serializable]
	public class ProfileCommand
	{
	}
	/// <summary>
	/// Carries no fields, so only its type is serialized.
	/// </summary>
	[Serializable]
	public class DebugProfileCommand : ProfileCommand
	{
	}
	[Serializable]
	public class ChangeUsernameProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Serialized under the field name _username, not the property name Username.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private string _username;

		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				_username = value;
			}
		}
	}
	[Serializable]
	public class SignupProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Username and password are kept as plain strings, each null until set.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private string _username;

		[fsProperty]
		[SerializeField]
		private string _password;

		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				_username = value;
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}
	}
	[Serializable]
	public class LoginProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Any field left unset stays null, and this class does not check which combination is
		/// filled in.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private string _mailAddress;

		[fsProperty]
		[SerializeField]
		private string _password;

		[fsProperty]
		[SerializeField]
		private string _key;

		[fsProperty]
		[SerializeField]
		private string _uplayId;

		[fsProperty]
		[SerializeField]
		private string _vallaraTicket;

		public string MailAddress
		{
			get
			{
				return _mailAddress;
			}
			set
			{
				_mailAddress = value;
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}

		public string Key
		{
			get
			{
				return _key;
			}
			set
			{
				_key = value;
			}
		}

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
	}
	[Serializable]
	public class MigrationProfileCommand : ProfileCommand
	{
		[fsProperty]
		[SerializeField]
		private string _mailAddress;

		[fsProperty]
		[SerializeField]
		private string _password;

		[fsProperty]
		[SerializeField]
		private string _uplayId;

		[fsProperty]
		[SerializeField]
		private string _vallaraTicket;

		/// <summary>
		/// False unless set, so a migration command is not forced by default.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private bool _force;

		public string MailAddress
		{
			get
			{
				return _mailAddress;
			}
			set
			{
				_mailAddress = value;
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}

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

		public bool Force
		{
			get
			{
				return _force;
			}
			set
			{
				_force = value;
			}
		}
	}
	[Serializable]
	public class LogoutProfileCommand : ProfileCommand
	{
	}
	[Serializable]
	public class LoadProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Both flags default to false, so a bare LoadProfileCommand asks for neither.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private bool _acquireLock;

		[fsProperty]
		[SerializeField]
		private bool _includeHistory;

		public bool AcquireLock
		{
			get
			{
				return _acquireLock;
			}
			set
			{
				_acquireLock = value;
			}
		}

		public bool IncludeHistory
		{
			get
			{
				return _includeHistory;
			}
			set
			{
				_includeHistory = value;
			}
		}
	}
	[Serializable]
	public class CreateDeckProfileCommand : ProfileCommand
	{
		/// <summary>
		/// The whole DeckHolder is serialized as a nested value inside the command.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private DeckHolder _deck;

		public DeckHolder Deck
		{
			get
			{
				return _deck;
			}
			set
			{
				_deck = value;
			}
		}
	}
	[Serializable]
	public class ModifyDeckProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Same shape as the create command, with the full deck held in _deck.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private DeckHolder _deck;

		public DeckHolder Deck
		{
			get
			{
				return _deck;
			}
			set
			{
				_deck = value;
			}
		}
	}
	[Serializable]
	public class DeleteDeckProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Only the deck's id is sent, not the deck itself.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private Guid _deckId;

		public Guid DeckId
		{
			get
			{
				return _deckId;
			}
			set
			{
				_deckId = value;
			}
		}
	}
	[Serializable]
	public class InitPrimaryTradeProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Carries only the product id.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private string _productId;

		public string ProductId
		{
			get
			{
				return _productId;
			}
			set
			{
				_productId = value;
			}
		}
	}
	[Serializable]
	public class ExecPrimaryTradeProfileCommand : ProfileCommand
	{
		/// <summary>
		/// Three string ids, each null until set. Nothing in this class links them to an earlier
		/// init command.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private string _productId;

		[fsProperty]
		[SerializeField]
		private string _purchaseNumber;

		[fsProperty]
		[SerializeField]
		private string _transactionId;

		public string ProductId
		{
			get
			{
				return _productId;
			}
			set
			{
				_productId = value;
			}
		}

		public string PurchaseNumber
		{
			get
			{
				return _purchaseNumber;
			}
			set
			{
				_purchaseNumber = value;
			}
		}

		public string TransactionId
		{
			get
			{
				return _transactionId;
			}
			set
			{
				_transactionId = value;
			}
		}
	}
}
