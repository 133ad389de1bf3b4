using System;
using System.IO;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

#region Using Directives

#endregion

namespace Assets.Scripts
{
    public class GameReplayer
    {
        #region members

        private const string EndText = "]}";

        private string _currentReplayFileName;

        private int _replayStep;

        private ReplayData _replayData = new ReplayData();

        #endregion

        #region properties

        public int Seed
        {
            get { return _replayData.MetaData.Seed; }
            set { _replayData.MetaData.Seed = value; }
        }

        public DeckHolder Player1Deck
        {
            get { return _replayData.MetaData.Player1Deck; }
            set { _replayData.MetaData.Player1Deck = value; }
        }

        public DeckHolder Player2Deck
        {
            get { return _replayData.MetaData.Player2Deck; }
            set { _replayData.MetaData.Player2Deck = value; }
        }       

        #endregion
        
        #region methodsgame
        
        public void CreateReplayFile()
        {
            if (Menu.IsReplayGame()) return;
            fsSerializer serializer = new fsSerializer();
            CreateReplayDirectoryIfNeeded();
            string gameId = GenerateGameId();
            _currentReplayFileName = GenerateFileName();

            _replayData.MetaData.GameId = gameId;
            _replayData.MetaData.Version = BuildInfo.VERSION;

            fsData data;
            serializer.TrySerialize(_replayData.MetaData, out data).AssertSuccess();
            string metadataString = "{\"_metaData\":" + data + ",\"_playerCommands\":[";

            File.WriteAllText(_currentReplayFileName, metadataString);
        }

        private static void CreateReplayDirectoryIfNeeded()
        {
            string path = GetReplaysPath();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        private static string GetReplaysPath()
        {
            string path = Application.persistentDataPath + @"/Replays/";
            return path;
        }

        private static string GenerateGameId()
        {
            return Guid.NewGuid().ToString();
        }

        private static string GenerateFileName()
        {
            string path = GetReplaysPath();
            return path + GenerateGameId() + ".replay";
        }

        public void AppendGameCommandToReplayFile(GameCommand command)
        {
            if (Menu.IsReplayGame()) return;
            if (command == null) return;
            if (_currentReplayFileName == null) return;
            fsSerializer serializer = new fsSerializer();
            fsData data;
            serializer.TrySerialize(command, out data).AssertSuccess();

            File.AppendAllText(_currentReplayFileName, '\n' + data.ToString());
        }

        public void CloseReplayFile()
        {
            if (Menu.IsReplayGame()) return;
            File.AppendAllText(_currentReplayFileName, EndText);
        }

        public GameCommand GetNextCommand()
        {
            if (_replayStep >= _replayData.PlayerCommands.Count) return null;

            GameCommand command = _replayData.PlayerCommands[_replayStep];
            _replayStep++;
            return command;
        }
    }
    #endregion
}
