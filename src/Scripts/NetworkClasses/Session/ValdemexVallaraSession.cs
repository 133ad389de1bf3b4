/*
 * Keeps one session object per integer source code in a static dictionary, creating each lazily in
 * GetInstanceBySource, and lets one of them be marked as the main instance. Each session holds the
 * ticket, session, profile and user ids, legal opt-ins key, expiration and lifetime that callers
 * fill in. The constructor is private, so GetInstanceBySource and SetMainInstanceBySource are the
 * ways to obtain sessions. Reset clears the identity strings but keeps the object registered,
 * along with its source, ID, expiration and lifetime.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    /// <summary>
    /// Source codes are plain int constants, not an enum, so any int is accepted as a dictionary
    /// key.
    /// </summary>
    public class VallaraSessionSource
    {
        public const int UNKNOWN = 0;
        public const int RESTFUL = 1;
        public const int MOBILEAUTH = 2;
        public const int PLAYGROUND = 3;
    }

    public class VallaraSession
    {
        #region STATIC:

        public static Action<VallaraSession> Updated;

        /// <summary>
        /// Shared counter: each new session takes the current value and then increments it, so the
        /// first session gets ID 0.
        /// </summary>
        static int NEXT_ID = 0;

        static Dictionary<int, VallaraSession> _instancesBySource = new Dictionary<int, VallaraSession>();

        static VallaraSession _mainInstance = null;
        #endregion

        #region FIELDS & PROPERTIES:

        int _id;

        int _source;

        string _vallaraTicket;

        DateTime _localExpiration;

        TimeSpan _lifetime;

        string _sessionId;

        string _profileId;

        string _userId;

        string _legalOptinsKey;


        public int ID
        {
            get
            {
                return _id;
            }
        }

        public int Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                // Also registers this session under the new code, replacing any session held
                // there; the old code still maps to this session as well.
                _instancesBySource[value] = this;
            }
        }

        public bool IsAnonymous
        {
            get
            {
                return _source == VallaraSessionSource.MOBILEAUTH;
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

        public DateTime Expiration
        {
            get
            {
                return _localExpiration;
            }
            set
            {
                _localExpiration = value;
            }
        }

        public TimeSpan LifeTime
        {
            get
            {
                return _lifetime;
            }
            set
            {
                _lifetime = value;
            }
        }

        public string SessionId
        {
            get
            {
                return _sessionId;
            }
            set
            {
                _sessionId = value;
            }
        }

        public string ProfileId
        {
            get
            {
                // Null, empty and the literal text "null" all read back as null, so callers need
                // only a null check.
                return (string.IsNullOrEmpty(_profileId) || (_profileId == "null")) ? null : _profileId;
            }
            set
            {
                _profileId = value;
            }
        }

        public string UserId
        {
            get
            {
                return (string.IsNullOrEmpty(_userId) || (_userId == "null")) ? null : _userId;
            }
            set
            {
                _userId = value;
            }
        }

        public string LegalOptinsKey
        {
            get
            {
                return _legalOptinsKey;
            }
            set
            {
                _legalOptinsKey = value;
            }
        }

        public static VallaraSession MainInstance
        {
            get
            {
                return _mainInstance;
            }
            set
            {
                _mainInstance = value;
            }
        }

        #endregion

        #region CONSTRUCTOR & RESET:

        private VallaraSession(int source)
        {
            _id = NEXT_ID++;
            _source = source;
        }

        public static VallaraSession GetInstanceBySource(int source)
        {
            // Example: the first call with RESTFUL creates and stores a session, and a later call
            // with RESTFUL returns that same object.
            if (!_instancesBySource.ContainsKey(source))
            {
                _instancesBySource[source] = new VallaraSession(source);
            }

            return _instancesBySource[source];
        }

        public static void SetMainInstanceBySource(int source)
        {
            // Creates the session for that source if it does not exist yet, then makes it
            // MainInstance.
            MainInstance = GetInstanceBySource(source);
        }

        public void Reset()
        {
            _vallaraTicket = null;
            _sessionId = null;
            _profileId = null;
            _userId = null;
            _legalOptinsKey = null;
		}

		#endregion
	}
}
