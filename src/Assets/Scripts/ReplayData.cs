/*
 * Holds one replay's metadata and its ordered command list; FullSerializer reads and writes them
 * through the _metaData and _playerCommands fields, whose names match the keys that GameReplayer
 * writes by hand.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

#region Using Directives

#endregion

namespace Assets.Scripts
{
    [Serializable]
    public class ReplayData
    {
        [fsProperty]
        [SerializeField]
        private ReplayMetaData _metaData = new ReplayMetaData();

        [fsProperty]
        [SerializeField]
        private List<GameCommand> _playerCommands = new List<GameCommand>();

        public ReplayMetaData MetaData
        {
            get { return _metaData; }
            set { _metaData = value; }
        }

        public List<GameCommand> PlayerCommands
        {
            get { return _playerCommands; }
            set { _playerCommands = value; }
        }
    }
}
