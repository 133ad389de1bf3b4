/*
 * Header of a replay (build version, random seed, game id and both players' decks), serialized
 * through its private fields for FullSerializer and Unity. GameReplayer sets GameId and Version
 * when the file is created, and Seed and the decks through its own pass-through properties.
 */
using System;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

#region Using Directives

#endregion

namespace Assets.Scripts
{
    [Serializable]
    public class ReplayMetaData
    {
        [fsProperty]
        [SerializeField]
        private string _version;

        [fsProperty]
        [SerializeField]
        private int _seed;
        [SerializeField]
        [fsProperty]
        private string _gameId;

        [fsProperty]
        [SerializeField]
        private DeckHolder _player1Deck;

        [fsProperty]
        [SerializeField]
        private DeckHolder _player2Deck;

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public int Seed
        {
            get { return _seed; }
            set { _seed = value; }
        }

        public string GameId
        {
            get { return _gameId; }
            set { _gameId = value; }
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
    }
}
