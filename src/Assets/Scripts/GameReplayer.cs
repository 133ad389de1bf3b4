/*
 * Writes a game's replay to disk as it is played and reads it back for playback. CreateReplayFile
 * writes the metadata header, AppendGameCommandToReplayFile adds one serialized command per call,
 * and CloseReplayFile writes the closing brackets; none of the three writes anything while
 * Menu.IsReplayGame() is true. LoadReplayData parses a file back into a ReplayData, and
 * GetNextCommand then hands the commands out one by one. Seed and the decks pass through to the
 * shared metadata, so they must be set before CreateReplayFile serializes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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

        /// <summary>
        /// Closes the command array and then the outer object that CreateReplayFile opened.
        /// </summary>
        private const string EndText = "]}";

        /// <summary>
        /// Set by CreateReplayFile or LoadReplayData; until then, appends are skipped.
        /// </summary>
        private string _currentReplayFileName;

        /// <summary>
        /// Index of the next command GetNextCommand will return; LoadReplayData resets it to 0.
        /// </summary>
        private int _replayStep;

        private ReplayData _replayData = new ReplayData();

        /// <summary>
        /// Static, so the choice made before a replay game starts carries over to the instance that
        /// loads it.
        /// </summary>
        private static string _replayFileToLoad;

        #endregion

        #region properties

        /// <summary>
        /// The replay file that LoadReplayData reads; when not set, the latest replay of the Replays folder
        /// </summary>
        public static string ReplayFileToLoad
        {
            get { return _replayFileToLoad; }
            set { _replayFileToLoad = value; }
        }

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
        
        /// <summary>
        /// Opens a new file under the Replays folder holding a JSON object whose command array is
        /// left open; later appends and CloseReplayFile complete it.
        /// </summary>
        public void CreateReplayFile()
        {
            if (Menu.IsReplayGame()) return;
            fsSerializer serializer = new fsSerializer();
            CreateReplayDirectoryIfNeeded();
            string gameId = GenerateGameId();
            // The file name comes from its own GUID, separate from the one stored as GameId.
            _currentReplayFileName = GenerateFileName();

            _replayData.MetaData.GameId = gameId;
            _replayData.MetaData.Version = BuildInfo.VERSION;

            fsData data;
            serializer.TrySerialize(_replayData.MetaData, out data).AssertSuccess();
            // Gives text such as {"_metaData":{...},"_playerCommands":[ whose keys match the
            // ReplayData field names.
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

        /// <summary>
        /// Does nothing when the command is null or no file was opened.
        /// </summary>
        public void AppendGameCommandToReplayFile(GameCommand command)
        {
            if (Menu.IsReplayGame()) return;
            if (command == null) return;
            if (_currentReplayFileName == null) return;
            fsSerializer serializer = new fsSerializer();
            fsData data;
            serializer.TrySerialize(command, out data).AssertSuccess();

            // Each command goes on its own line with no separator, so the reader splits on brace
            // depth instead of commas.
            File.AppendAllText(_currentReplayFileName, '\n' + data.ToString());
        }

        /// <summary>
        /// Unlike the append, this has no check on the file name, so a file must already have been
        /// opened or loaded.
        /// </summary>
        public void CloseReplayFile()
        {
            if (Menu.IsReplayGame()) return;
            File.AppendAllText(_currentReplayFileName, EndText);
        }

        /// <summary>
        /// Reads a replay file written by CreateReplayFile/AppendGameCommandToReplayFile/CloseReplayFile:
        /// the metadata object, then the player commands one after the other.
        /// </summary>
        public void LoadReplayData()
        {
            // An empty ReplayFileToLoad falls back to the most recently written .replay file; a
            // FileNotFoundException is thrown when neither yields an existing file.
            string fileName = _replayFileToLoad;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = FindLatestReplayFile();
            }
            if (fileName == null || !File.Exists(fileName))
            {
                throw new FileNotFoundException("Replay file not found", fileName);
            }

            string text = File.ReadAllText(fileName);
            // Scanning starts just past the first '{', so the outer object is skipped and the
            // metadata and each command come out as separate top-level objects, with the metadata
            // first.
            List<string> objects = SplitJsonObjects(text, text.IndexOf('{') + 1);
            if (objects.Count == 0)
            {
                throw new FormatException("Invalid replay file : " + fileName);
            }

            fsSerializer serializer = new fsSerializer();
            var replayData = new ReplayData();

            ReplayMetaData metaData = null;
            serializer.TryDeserialize(fsJsonParser.Parse(objects[0]), ref metaData).AssertSuccess();
            replayData.MetaData = metaData;

            // Commands are added in file order, which is the order GetNextCommand returns them.
            foreach (string commandText in objects.Skip(1))
            {
                GameCommand command = null;
                serializer.TryDeserialize(fsJsonParser.Parse(commandText), ref command).AssertSuccess();
                replayData.PlayerCommands.Add(command);
            }

            _replayData = replayData;
            _currentReplayFileName = fileName;
            _replayStep = 0;
        }

        private static string FindLatestReplayFile()
        {
            string path = GetReplaysPath();
            if (!Directory.Exists(path))
            {
                return null;
            }

            // Picks the file with the latest write time, or null when the folder has no .replay
            // file.
            return Directory.GetFiles(path, "*.replay").OrderByDescending(file => File.GetLastWriteTimeUtc(file)).FirstOrDefault();
        }

        /// <summary>
        /// Gives the JSON objects found from the given index on, at the first nesting level
        /// </summary>
        private static List<string> SplitJsonObjects(string text, int startIndex)
        {
            var objects = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool inString = false;
            bool escaped = false;

            // Math.Max keeps the start at 0 when the caller passes a negative index.
            for (int i = Math.Max(startIndex, 0); i < text.Length; i++)
            {
                char c = text[i];
                // Characters are copied only while inside an object, so keys, colons and brackets
                // between objects are dropped.
                if (depth > 0)
                {
                    current.Append(c);
                }

                // Braces inside strings are ignored; a backslash escapes the next character, so \"
                // does not end the string.
                if (inString)
                {
                    if (escaped)
                    {
                        escaped = false;
                    }
                    else if (c == '\\')
                    {
                        escaped = true;
                    }
                    else if (c == '"')
                    {
                        inString = false;
                    }
                    continue;
                }

                if (c == '"')
                {
                    inString = true;
                }
                else if (c == '{')
                {
                    // A '{' at depth 0 starts a new object and clears the previous buffer.
                    if (depth == 0)
                    {
                        current.Length = 0;
                        current.Append(c);
                    }
                    depth++;
                }
                else if (c == '}')
                {
                    // For example, in {"_metaData":{"a":1},"_playerCommands":[{"b":2}]} scanned
                    // from index 1, the buffer yields {"a":1} and then {"b":2}, and the final '}'
                    // drops the depth to -1 and ends the scan.
                    depth--;
                    if (depth == 0)
                    {
                        objects.Add(current.ToString());
                    }
                    else if (depth < 0)
                    {
                        break;
                    }
                }
            }

            return objects;
        }

        public GameCommand GetNextCommand()
        {
            // Returns null once every loaded command has been handed out.
            if (_replayStep >= _replayData.PlayerCommands.Count) return null;

            GameCommand command = _replayData.PlayerCommands[_replayStep];
            _replayStep++;
            return command;
        }
    }
    #endregion
}
