/*
 * Stores a player's past games as compact versioned binary records and answers task questions over
 * them. NodeProfileHistoryGame turns one game into bytes and back. A version header of one byte,
 * or two when a major version is set, decides which fields follow. Static two-way maps turn
 * character classes and game modes into single bytes. NodeProfileHistory reads records one after
 * another until its stream ends and keeps them in order. It counts won games, played games and
 * fury use, filtering by the player class, opponent class and game mode that a task asks for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.NetworkClasses
{
    public class NodeProfileHistoryGame
    {
        /// <summary>
        /// Static maps are shared by every instance. Each forward map has a reverse twin filled in
        /// the same AddCharacterClass or AddGameMode call, so a byte read back maps to the enum it
        /// was written from. Dictionary.Add throws on a repeated key, so no two enum values can
        /// share a byte.
        /// </summary>
        protected static Dictionary<CharacterClassType, byte> _characterClassMap;
        protected static Dictionary<byte, CharacterClassType> _characterClassReverseMap;
        protected static Dictionary<GameMode, byte> _gameModeMap;
        protected static Dictionary<byte, GameMode> _gameModeReverseMap;

        /// <summary>
        /// _majorVersion defaults to 0 and _minorVersion to 4, so a new instance writes format 4.
        /// Deserialize overwrites both with the values the record carries.
        /// </summary>
        private int _majorVersion;
        private int _minorVersion = 4;

        public NodeProfileHistoryGame()
        {
            Init();
        }

        public bool HasWon { get; set; }

        public CharacterClassType playerClass { get; set; }

        public CharacterClassType opponentClass { get; set; }

        public int furyCardIndex { get; set; }

        public int moveCount { get; set; }

        public int hitCount { get; set; }

        public int furyCount { get; set; }

        public int playedCardsCount { get; set; }

        public GameMode gameMode { get; set; }

        /// <summary>
        /// Combines the two parts into one number that is compared against format levels. Major 0
        /// with minor 4 gives 4. Major 1 with minor 4 gives 1004, which passes every &gt;= check
        /// but never equals 2.
        /// </summary>
        private int version
        {
            get { return _majorVersion * 1000 + _minorVersion; }
        }

        private static void AddCharacterClass(CharacterClassType key, byte value)
        {
            _characterClassMap.Add(key, value);
            _characterClassReverseMap.Add(value, key);
        }

        private static void AddGameMode(GameMode key, byte value)
        {
            _gameModeMap.Add(key, value);
            _gameModeReverseMap.Add(value, key);
        }

        /// <summary>
        /// Builds each pair of maps on the first construction; later constructors see non-null maps
        /// and skip. If either map of a pair is null, both are rebuilt.
        /// </summary>
        private static void Init()
        {
            if (_characterClassMap == null || _characterClassReverseMap == null)
            {
                _characterClassMap = new Dictionary<CharacterClassType, byte>();
                _characterClassReverseMap = new Dictionary<byte, CharacterClassType>();

                AddCharacterClass(CharacterClassType.Ninja, 0x01);
                AddCharacterClass(CharacterClassType.Knight, 0x02);
                AddCharacterClass(CharacterClassType.Hunter, 0x03);
                AddCharacterClass(CharacterClassType.Wizard, 0x04);
                AddCharacterClass(CharacterClassType.Scientist, 0x05);
                AddCharacterClass(CharacterClassType.Fighter, 0x06);
                AddCharacterClass(CharacterClassType.Mecha, 0x07);
                AddCharacterClass(CharacterClassType.Pirate, 0x08);
                AddCharacterClass(CharacterClassType.Soldier, 0x09);
            }

            if (_gameModeMap == null || _gameModeReverseMap == null)
            {
                _gameModeMap = new Dictionary<GameMode, byte>();
                _gameModeReverseMap = new Dictionary<byte, GameMode>();

                AddGameMode(GameMode.Unknown, 0x01);
                AddGameMode(GameMode.Tutorial, 0x02);
                AddGameMode(GameMode.RankedFight, 0x03);
                AddGameMode(GameMode.UnrankedFight, 0x04);
                AddGameMode(GameMode.BasicPractice, 0x05);
                AddGameMode(GameMode.RandomPractice, 0x06);
                AddGameMode(GameMode.DailyQuest, 0x07);
                AddGameMode(GameMode.FriendDuel, 0x08);
            }
        }

        /// <summary>
        /// Throws for a class that has no byte in the map, so Serialize fails instead of writing a
        /// record that can't be read. The other three lookups below behave the same way.
        /// </summary>
        private static byte GetValueFromCharacterClass(CharacterClassType i)
        {
            byte value;

            if (_characterClassMap.TryGetValue(i, out value))
                return value;

            throw new Exception("Unknown character class key '" + i + "'.");
        }

        /// <summary>
        /// An unknown byte makes Deserialize throw partway through a record. The bytes read so far
        /// stay consumed.
        /// </summary>
        private static CharacterClassType GetCharacterClassFromValue(byte i)
        {
            CharacterClassType key;

            if (_characterClassReverseMap.TryGetValue(i, out key))
                return key;

            throw new Exception("Unknown character class value '" + i.ToString("X2") + "'.");
        }

        private static byte GetValueFromGameMode(GameMode i)
        {
            byte value;

            if (_gameModeMap.TryGetValue(i, out value))
                return value;

            throw new Exception("Unknown unique game type key '" + i + "'.");
        }

        private static GameMode GetGameModeFromValue(byte i)
        {
            GameMode key;

            if (_gameModeReverseMap.TryGetValue(i, out key))
                return key;

            throw new Exception("Unknown unique game type '" + i.ToString("X2") + "'.");
        }

        /// <summary>
        /// Clamps the value into one byte instead of wrapping it, and logs a Unity warning naming
        /// varname. For example, -5 is written as 0, 300 as 255 and 42 as 42.
        /// </summary>
        public void WriteUByte(BinaryWriter buffer, int value, string varname)
        {
            if (value < 0)
            {
                UnityEngine.Debug.LogWarning("The value of " + varname + " is negative. It will be serialized as 0.");
                buffer.Write((byte) 0);
            }
            else if (value > 0xff)
            {
                UnityEngine.Debug.LogWarning("The value of " + varname + " is too high. It will be serialized as 255.");
                buffer.Write((byte) 0xff);
            }
            else
                buffer.Write((byte) value);
        }

        /// <summary>
        /// Applies the same clamping to two bytes, which BinaryWriter writes in little-endian
        /// order. For example, 70000 becomes 65535 and -1 becomes 0.
        /// </summary>
        public void WriteUShort(BinaryWriter buffer, int value, string varname)
        {
            if (value < 0)
            {
                UnityEngine.Debug.LogWarning("The value of " + varname + " is negative. It will be serialized as 0.");
                buffer.Write((ushort) 0);
            }
            else if (value > 0xffff)
            {
                UnityEngine.Debug.LogWarning("The value of " + varname + " is too high. It will be serialized as 65535.");
                buffer.Write((ushort) 0xffff);
            }
            else
                buffer.Write((ushort) value);
        }

        /// <summary>
        /// Writes the version header, then each field group the version allows, in exactly the
        /// order Deserialize reads them. Changing either order breaks reading of stored records.
        /// </summary>
        public void Serialize(BinaryWriter buffer)
        {
            // The major version must fit in one byte. The minor version must be 1 to 127 so that
            // its top bit stays free to act as the two-byte flag.
            if (_majorVersion < 0 || _majorVersion > 255)
                throw new Exception("Invalid major version, current value is " + _majorVersion +
                                    ", accepted values are 1 to 255 included.");

            if (_minorVersion < 1 || _minorVersion > 127)
                throw new Exception("Invalid minor version, current value is " + _minorVersion +
                                    ", accepted values are 1 to 127 included.");

            // Major 0 uses a single byte holding the minor. Otherwise the minor's top bit is set
            // and the major follows; for example, minor 4 with major 1 writes 0x84 then 0x01.
            if (_majorVersion == 0)
                buffer.Write((byte) _minorVersion);
            else
            {
                buffer.Write((byte) (0x80 | _minorVersion));
                buffer.Write((byte) _majorVersion);
            }

            // Format 1 fields take 7 bytes after the version: a header byte whose top bit is
            // HasWon, the two class bytes, then moveCount and hitCount as clamped ushorts.
            if (version >= 1)
            {
                byte headerByte = 0x00;

                if (HasWon)
                    headerByte |= 0x80;

                buffer.Write((byte) headerByte);

                buffer.Write(GetValueFromCharacterClass(playerClass));
                buffer.Write(GetValueFromCharacterClass(opponentClass));

                WriteUShort(buffer, moveCount, "moveCount");
                WriteUShort(buffer, hitCount, "hitCount");
            }

            if (version >= 2)
            {
                WriteUShort(buffer, furyCardIndex, "furyCardIndex");
                WriteUShort(buffer, furyCount, "furyCount");
            }

            // Format 2 alone puts a zero byte and a zero ushort in the slots named gameType and
            // playerOptions. Format 3 and later put the game mode byte there instead. A format 4
            // record is 15 bytes: 1 version, 7 base, 4 fury, 1 mode and 2 for the played-cards
            // count.
            if (version == 2)
            {
                WriteUByte(buffer, 0, "gameType");
                WriteUShort(buffer, 0, "playerOptions");
            }
            else if (version >= 3)
                buffer.Write(GetValueFromGameMode(gameMode));

            if (version >= 4)
                WriteUShort(buffer, playedCardsCount, "playedCardsCount");
        }

        /// <summary>
        /// Mirrors Serialize field for field and sets this instance's version to the record's, so
        /// reading an older record changes what a later Serialize writes. Fields that a lower
        /// format lacks keep their current values, which are 0 or the enum default on a fresh
        /// instance.
        /// </summary>
        public void Deserialize(BinaryReader buffer)
        {
            _minorVersion = buffer.ReadByte();

            // A set top bit means a second byte holds the major version. Only the low 7 bits are
            // kept as the minor; for example, 0x84 gives minor 4.
            if ((_minorVersion & 0x80) != 0)
            {
                // multi-byte version number
                _minorVersion = 0x7f & _minorVersion;
                _majorVersion = buffer.ReadByte();
            }
            else
                _majorVersion = 0;

            if (version >= 1)
            {
                byte headerByte = buffer.ReadByte();

                HasWon = ((headerByte & 0x80) != 0);
                playerClass = GetCharacterClassFromValue(buffer.ReadByte());
                opponentClass = GetCharacterClassFromValue(buffer.ReadByte());
                moveCount = buffer.ReadUInt16();
                hitCount = buffer.ReadUInt16();
            }

            if (version >= 2)
            {
                furyCardIndex = buffer.ReadUInt16();
                furyCount = buffer.ReadUInt16();
            }

            // Format 2's two placeholder slots are read and dropped so the stream stays aligned
            // for the next record.
            if (version == 2)
            {
                buffer.ReadByte();
                buffer.ReadUInt16();
            }
            else if (version >= 3)
                gameMode = GetGameModeFromValue(buffer.ReadByte());

            if (version >= 4)
                playedCardsCount = buffer.ReadUInt16();
        }
    }

    /// <summary>
    /// Keeps games in the order they were read. size and GetPlayedGames both return that count.
    /// </summary>
    public class NodeProfileHistory
    {
        private List<NodeProfileHistoryGame> _content;

        public NodeProfileHistory()
        {
            _content = new List<NodeProfileHistoryGame>();
        }

        public int size
        {
            get { return _content.Count; }
        }

        /// <summary>
        /// Reads whole records back to back until the position reaches the stream length, so the
        /// stream must hold only complete records and expose Position and Length. The using block
        /// disposes the reader's base stream afterwards, so the caller can't read from it again.
        /// </summary>
        public void Deserialize(BinaryReader buffer)
        {
            using (Stream stream = buffer.BaseStream)
            {
                while (stream.Position < stream.Length)
                {
                    NodeProfileHistoryGame game = new NodeProfileHistoryGame();
                    game.Deserialize(buffer);
                    _content.Add(game);
                }
            }
        }

        /// <summary>
        /// Counts progress toward a task. WinGame counts won games that pass all three filters,
        /// UseFury sums fury use for the task's card, and any other goal type yields 0.
        /// </summary>
        private int ComputeRequestedTotal(TaskHolder task, CharacterClassType playerClassType)
        {
            switch (task.TaskParameters.GoalType)
            {
                case TaskGoalType.WinGame:
                    return _content
                        .FindAll((NodeProfileHistoryGame game) => AreParametersCorresponding(game, task, playerClassType) && game.HasWon).Count;
                case TaskGoalType.UseFury:
                    return ComputeTotalFuryUse(task.TaskParameters.FuryCardValue);
            }
            return default(int);
        }

        /// <summary>
        /// Sums furyCount over games whose furyCardIndex equals furyIndex, with no class or mode
        /// filter. For example, games (3, 2), (3, 1) and (5, 4) with furyIndex 3 give 3.
        /// </summary>
        private int ComputeTotalFuryUse(int furyIndex)
        {
            return _content
                .FindAll(game => game.furyCardIndex == furyIndex)
                .Sum(game => game.furyCount);
        }

        /// <summary>
        /// All three checks must pass. Each check returns false for a task setting it does not
        /// recognize.
        /// </summary>
        private bool AreParametersCorresponding(NodeProfileHistoryGame game, TaskHolder task, CharacterClassType playerClassType)
        {
            return CheckPlayerClass(game.playerClass, task, playerClassType) && CheckOpponentClass(game.opponentClass, task) &&
                   CheckGameMode(game.gameMode, task);
        }

        /// <summary>
        /// SpecifiedClass with Any lets every game pass. SpecifiedClass naming the class the player
        /// uses now passes only games played with that class, and None lets every game pass.
        /// SpecifiedClass naming any other class returns false, so such a task counts no games.
        /// </summary>
        private bool CheckPlayerClass(CharacterClassType gamePlayerClass, TaskHolder task, CharacterClassType playerClassType)
        {
            if (task.TaskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.SpecifiedClass &&
                task.TaskParameters.RequiredPlayerType == CharacterClassType.Any)
                return true;

            if (task.TaskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.SpecifiedClass &&
                task.TaskParameters.RequiredPlayerType == playerClassType)
            {
                return gamePlayerClass == playerClassType;
            }

            if (task.TaskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.None)
                return true;

            return false;
        }

        /// <summary>
        /// Unlike the player check, a specified opponent class is compared directly with the game's
        /// opponent, and Any matches every game.
        /// </summary>
        private bool CheckOpponentClass(CharacterClassType gameOpponentClass, TaskHolder task)
        {
            if (task.TaskParameters.OpponentTaskClassType == TaskParametersHolder.TaskClassType.None)
                return true;

            if (task.TaskParameters.OpponentTaskClassType == TaskParametersHolder.TaskClassType.SpecifiedClass)
            {
                if (task.TaskParameters.RequiredOpponentType == CharacterClassType.Any)
                    return true;

                return gameOpponentClass == task.TaskParameters.RequiredOpponentType;
            }

            return false;
        }

        /// <summary>
        /// None accepts every game. SpecifiedMode needs an exact match with RequiredGameMode.
        /// </summary>
        private bool CheckGameMode(GameMode gameMode, TaskHolder task)
        {
            if (task.TaskParameters.GameModeType == TaskParametersHolder.TaskGameModeType.None)
                return true;

            if (task.TaskParameters.GameModeType == TaskParametersHolder.TaskGameModeType.SpecifiedMode)
                return gameMode == task.TaskParameters.RequiredGameMode;

            return false;
        }

        public int GetPlayedGames()
        {
            return _content.Count;
        }

        /// <summary>
        /// Counts games with HasWon set, across all modes and classes.
        /// </summary>
        public int GetWonGames()
        {
            return _content.FindAll((NodeProfileHistoryGame game) => game.HasWon).Count;
        }
    }
}
