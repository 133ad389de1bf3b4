using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Holds the basic decks (read from the data folder) and the decks chosen for the game being played
    /// </summary>
    public class DeckManager
    {
        private const string DecksFolder = "Decks";

        private static object _cs = new object();

        private static DeckManager _default;

        private static Dictionary<int, DeckManager> _otherManagers;

        private List<DeckHolder> _decks = new List<DeckHolder>();

        private DeckHolder _localPlayerDeck;

        private DeckHolder _aiDeck;

        private DeckHolder _player1Deck;

        private DeckHolder _player2Deck;

        public static DeckManager Default
        {
            get
            {
                EnsureDefault();
                return _default;
            }
        }

        public static void EnsureDefault()
        {
            lock (_cs)
            {
                if (_default == null)
                {
                    _default = new DeckManager();
                    _default.LoadBasicDecks();
                }
            }
        }

        public static DeckManager GetByGIuid(int giuid)
        {
            if (giuid == 0)
            {
                return Default;
            }

            DeckManager manager;
            lock (_cs)
            {
                if (_otherManagers == null)
                {
                    _otherManagers = new Dictionary<int, DeckManager>();
                }

                if (!_otherManagers.TryGetValue(giuid, out manager))
                {
                    manager = new DeckManager();
                    manager._decks = Default._decks;
                    _otherManagers.Add(giuid, manager);
                }
            }
            return manager;
        }

        public static void ReleaseDeckManager(int giuid)
        {
            lock (_cs)
            {
                if (_otherManagers != null)
                {
                    _otherManagers.Remove(giuid);
                }
            }
        }

        public List<DeckHolder> Decks
        {
            get { return _decks; }
        }

        /// <summary>
        /// The deck chosen by the local player, else the last deck he played
        /// </summary>
        public DeckHolder LocalPlayerDeck
        {
            get
            {
                if (_localPlayerDeck == null && Menu.ClientProfileSession != null)
                {
                    return Menu.ClientProfileSession.LastUsedDeck;
                }
                return _localPlayerDeck;
            }
            set { _localPlayerDeck = value; }
        }

        public DeckHolder AiDeck
        {
            get
            {
                if (_aiDeck == null)
                {
                    SelectRandomAiDeck();
                }
                return _aiDeck;
            }
            set { _aiDeck = value; }
        }

        public DeckHolder Player1Deck
        {
            get { return _player1Deck; }
            set { _player1Deck = value; }
        }

        public DeckHolder Player2Deck
        {
            get { return _player2Deck; }
            set { _player2Deck = value; }
        }

        public DeckHolder GetDeck(ActorType player)
        {
            switch (player)
            {
                case ActorType.Player1:
                    return _player1Deck;
                case ActorType.Player2:
                    return _player2Deck;
                default:
                    return null;
            }
        }

        public DeckHolder GetDeck(CharacterClassType characterClass, DeckType deckType)
        {
            return _decks.FirstOrDefault(deck => deck.Class == characterClass && deck.DeckType == deckType);
        }

        public DeckHolder GetDeck(Guid id)
        {
            return _decks.FirstOrDefault(deck => deck.Id == id);
        }

        public void SetSelectedDeck(DeckHolder deck)
        {
            _localPlayerDeck = deck;
        }

        public void SetSelectedAiDeck(CharacterClassType characterClass)
        {
            _aiDeck = GetDeck(characterClass, DeckType.Basic);
        }

        private void SelectRandomAiDeck()
        {
            var candidates = _decks.Where(deck => deck.DeckType == DeckType.Basic && GameTools.IsPlayableCharacterClassType(deck.Class)).ToList();
            if (_localPlayerDeck != null && candidates.Any(deck => deck.Class != _localPlayerDeck.Class))
            {
                candidates = candidates.Where(deck => deck.Class != _localPlayerDeck.Class).ToList();
            }

            if (candidates.Count > 0)
            {
                _aiDeck = candidates[new System.Random(Guid.NewGuid().GetHashCode()).Next(candidates.Count)];
            }
        }

        /// <summary>
        /// Reads every deck file (FullSerializer DeckHolder) found in the Decks folder of the data path
        /// </summary>
        private void LoadBasicDecks()
        {
            _decks.Clear();

            var decksPath = Path.Combine(Globals.GetDeckDirectoryPath(), DecksFolder);
            if (!Directory.Exists(decksPath))
            {
                Debug.LogWarning("No basic decks found in " + decksPath);
                return;
            }

            var serializer = new fsSerializer();
            foreach (var fileName in Directory.GetFiles(decksPath, "*.json").OrderBy(file => file))
            {
                DeckHolder deck = null;
                var data = fsJsonParser.Parse(File.ReadAllText(fileName));
                var result = serializer.TryDeserialize(data, ref deck);
                if (result.Failed || deck == null)
                {
                    Debug.LogError("Unable to read the deck " + fileName);
                    continue;
                }

                deck.FileName = Path.GetFileName(fileName);
                deck.Dirty = false;
                _decks.Add(deck);
            }
        }
    }
}
