using System;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    [Serializable]
    public class LastUsedDecksList
    {
        [fsProperty]
        [SerializeField]
        private Guid _lastPlayedDeckId;

        [fsProperty]
        [SerializeField]
        private Guid[] _lastPlayedDeckIds;

        public LastUsedDecksList()
        {
            _lastPlayedDeckId = Guid.Empty;
            _lastPlayedDeckIds = new Guid[10];
            for (int i = 0; i < _lastPlayedDeckIds.Length; i++)
            {
                _lastPlayedDeckIds[i] = Guid.Empty;
            }
        }

        public Guid LastPlayedDeckId
        {
            get { return _lastPlayedDeckId; }
        }

        public Guid GetLastPlayedDeckIdBy(CharacterClassType characterClassType)
        {
            return _lastPlayedDeckIds[(int)characterClassType];
        }

        public void SetLastPlayedDeckId(Guid deckId, CharacterClassType characterClassType)
        {
            _lastPlayedDeckId = deckId;
            _lastPlayedDeckIds[(int)characterClassType] = deckId;
        }
    }
}
