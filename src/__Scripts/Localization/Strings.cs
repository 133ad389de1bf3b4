/*
 * Loads one language's key-to-text table from a JSON file on disk into a shared static dictionary,
 * falling back to a bundled Unity resource when that fails, and answers text lookups from it.
 * Every lookup ends in Get(string, Language). It returns the stored text, or "label:language" when
 * the key is missing or empty, then swaps in any special-string replacement. The other helpers
 * either build keys from format templates (cards, tasks, hints, tutorial lines) or map enum values
 * to StringID entries. Task texts get named placeholders such as {value} filled in. Until
 * InitStringTable runs, the table is empty and every lookup returns the "label:language" form.
 */
using UnityEngine;
using FullSerializer;

using System;
using System.Collections.Generic;
using System.IO;

using Assets.Scripts.GameplayActions;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Crafting;

namespace Assets.Scripts.Localization
{
    /// <summary>
    /// Static, so the loaded table and CurrentLanguage are shared by every caller; loading a new
    /// language replaces the table for everyone.
    /// </summary>
    public static class Strings
    {
        // *************************************************

        // Constants

        private const string CardNameLocId = "CARD_{0}_NAME";

        /// <summary>
        /// The card index fills the slot as plain decimal text, so index 12 gives "CARD_12_DESC".
        /// </summary>
        private const string CardDescLocId = "CARD_{0}_DESC";

        /// <summary>
        /// Task keys take the task's database id, so id 40 gives "TASK_40_DESCRIPTION" and
        /// "TASK_40_REWARD_SCREEN_TITLE".
        /// </summary>
        private const string TaskDescriptionLocId = "TASK_{0}_DESCRIPTION";
        private const string RewardScreenTitleLocId = "TASK_{0}_REWARD_SCREEN_TITLE";

        /// <summary>
        /// The three hint templates are filled with a two-digit padded number by the private
        /// GetLocalizedHint, so hint 7 gives "GENERAL_DESC_HINT_07".
        /// </summary>
        private const string HintLocId = "GENERAL_DESC_HINT_{0}";
        private const string NeutralHintLocId = "GENERAL_DESC_HINT_NEUTRAL_{0}";
        private const string UselessHintLocId = "GENERAL_DESC_HINT_USELESS_{0}";

        /// <summary>
        /// The "0" before each slot is literal: mission 2, sentence 3 gives "TUTO_STORY_M02_03",
        /// while an index of 10 would give "M010".
        /// </summary>
        private const string TutorialIntroductionLocId = "TUTO_STORY_M0{0}_0{1}";

        // *************************************************

        // Members

        private static Language s_defaultLanguage = Language.EnglishFinal;
        /// <summary>
        /// Exposes the starting language read-only; CurrentLanguage starts from it but can be
        /// changed freely.
        /// </summary>
        public static Language DefaultLanguage { get { return s_defaultLanguage; } }

        /// <summary>
        /// Assigning this does not reload anything; it only decides which file InitStringTable()
        /// loads and the suffix on placeholder text.
        /// </summary>
        public static Language CurrentLanguage = s_defaultLanguage;

        // List of string that are not to be linked to the localization file
        private static Dictionary<string, string> _specialStrings = new Dictionary<string, string>()
        {
            {"-", string.Empty},
        };

        /// <summary>
        /// Label-to-text map filled by the deserializer; it holds whichever language was loaded
        /// last, whatever language a Get call names.
        /// </summary>
        private static Dictionary<string, string> _languageTable = new Dictionary<string, string>();
        
        // *************************************************

        // Core

        public static void InitStringTable()
        {
            // Loads the table for the current language.
            InitStringTable(CurrentLanguage);
        }

        public static void InitStringTable(Language lng)
        {
            // Emptied first so a failed load never leaves the previous language's strings behind.
            _languageTable.Clear();

            // Disk path for this language's file, as built by Globals.
            string localizationFilePath = Globals.GetLocalisationFilePath(lng);

            // Exceptions from reading the file or parsing the JSON drop through to the bundled
            // resource for the same language.
            try
            {
                string fileContent = File.ReadAllText(localizationFilePath);
                fsData locFileData = fsJsonParser.Parse(fileContent);
                fsSerializer serializer = new fsSerializer();
                // Passed by ref so the serializer fills the shared dictionary directly.
                serializer.TryDeserialize(locFileData, ref _languageTable);
            }
            catch(Exception ex)
            {
                // debug
                Debug.LogError(ex.Message + " / " + ex.Data);

                // fallback resource
                Debug.LogError("Loading default language file...");
                // Retries with the resource built into the game, keeping the requested language.
                InitDefaultStringTable(lng);
            }
        }

        public static void InitDefaultStringTable(Language lng)
        {
            // The resource path is LocalisationFileLocation followed by the language enum name. If
            // the asset is absent, reading .text on the null cast throws. That is caught here and
            // the table stays empty, so later lookups return "label:language" strings.
            try
            {
                // Cleared again so the fallback starts from an empty table whatever the first
                // attempt did.
                _languageTable.Clear();
            
                // load resource
                var targetFile = (TextAsset)Resources.Load(Globals.LocalisationFileLocation + lng);

                // deserialize
                fsData serializedStrings = fsJsonParser.Parse(targetFile.text);
                fsSerializer serializer = new fsSerializer();
                // Fills the shared table from the resource JSON, the same way as the disk path.
                serializer.TryDeserialize(serializedStrings, ref _languageTable);
            }
            catch(Exception ex)
            {
                // debug
                Debug.LogError(ex.Message + " / " + ex.Data);

                // fallback resource is broken... that's bad
            }
        }

        /// <summary>
        /// Uses the enum member's name as the lookup key.
        /// </summary>
        public static string Get(StringID id)
        {
            return Get(id, CurrentLanguage);
        }

        public static string Get(StringID id, Language lng)
        {
            // StringID.MENU_X becomes the key "MENU_X" through ToString.
            return Get(id.ToString(), lng);
        }

        public static string Get(string stringLabel)
        {
            return Get(stringLabel, CurrentLanguage);
        }

        /// <summary>
        /// The language argument does not pick the table; it only labels the placeholder produced
        /// when no text is found.
        /// </summary>
        public static string Get(string stringLabel, Language lng)
        {
            string locTxt = string.Empty;
            bool hasStringLabel = false;
            hasStringLabel = _languageTable.TryGetValue(stringLabel, out locTxt);
            // An empty stored value counts as missing, so a blank translation shows the
            // placeholder instead of nothing.
            if (!hasStringLabel || string.IsNullOrEmpty(locTxt))
            {
                // For example, a missing key "SHOP_TITLE" looked up in EnglishFinal yields
                // "SHOP_TITLE:EnglishFinal", which makes untranslated keys visible on screen.
                locTxt = string.Format("{0}:{1}", stringLabel, lng);
            }

            // Runs on both found and placeholder text; only a value exactly equal to a special key
            // such as "-" is replaced, here by an empty string.
            locTxt = CheckSpecialStrings(locTxt);

            return locTxt;
        }

        public static string GetFormat(StringID id, params  object[] parameters)
        {
            string locTxt = Get(id, CurrentLanguage);
            // The text is used as a composite format string, so its {0}, {1} slots take the
            // parameters in order; a placeholder result has no braces and passes through
            // unchanged.
            return string.Format(locTxt, parameters);
        }

        public static string GetUpperCase(StringID id)
        {
            string locTxt = Get(id, CurrentLanguage);
            // ToUpper follows the current culture's casing rules.
            return locTxt.ToUpper();
        }

        // ---

        public static string GetCardNameLocId(int cardIdx)
        {
            // For example, index 5 gives "CARD_5_NAME".
            return string.Format(CardNameLocId, cardIdx.ToString());
        }

        public static string GetCardDescriptionLocId(int cardIdx)
        {
            return string.Format(CardDescLocId, cardIdx.ToString());
        }

        public static string GetLocalizedCardName(int cardIdx)
        {
            return Get(GetCardNameLocId(cardIdx));
        }

        public static string GetLocalizedCardDescription(int cardIdx)
        {
            return Get(GetCardDescriptionLocId(cardIdx));
        }

        //--
        public static string GetTaskDescriptionLocId(int taskIdx)
        {
            // The int is formatted directly into the template, giving the same decimal text as
            // ToString.
            return string.Format(TaskDescriptionLocId, taskIdx);
        }

        public static string GetRewardScreenTitleLocId(int taskIdx)
        {
            return string.Format(RewardScreenTitleLocId, taskIdx);
        }

        public static string GetLocalizedTaskDescription(int taskIdx)
        {
            return Get(GetTaskDescriptionLocId(taskIdx));
        }

        public static string GetLocalizedRewardScreenTitle(int taskIdx)
        {
            return Get(GetRewardScreenTitleLocId(taskIdx));
        }

        public static string GetCharacterClassLocalizedName(CharacterClassType classType)
        {
            switch (classType)
            {
                case CharacterClassType.Ninja: { return Get(StringID.CHARACTER_CLASS_Ninja); }
                case CharacterClassType.Hunter: { return Get(StringID.CHARACTER_CLASS_Hunter); }
                case CharacterClassType.Knight: { return Get(StringID.CHARACTER_CLASS_Knight); }
                case CharacterClassType.Wizard: { return Get(StringID.CHARACTER_CLASS_Wizard); }
                case CharacterClassType.Scientist: { return Get(StringID.CHARACTER_CLASS_Scientist); }
                case CharacterClassType.None: { return Get(StringID.CHARACTER_CLASS_None); }
                // Classes without a mapping get an unlocalized diagnostic string rather than a
                // lookup.
                default: { return "Unlocalized class: " + classType.ToString(); }
            }
        }

        public static string GetCardRarityName(CardRarity rarity)
        {
            switch (rarity)
            {
                // Rarity names and keys are offset by one tier: Rare uses the UNCOMMON text and
                // SuperRare the RARE text.
                case CardRarity.Free:{return Get(StringID.CARD_RARITY_FREE);}
                case CardRarity.Common:{return Get(StringID.CARD_RARITY_COMMON);}
                case CardRarity.Rare:{return Get(StringID.CARD_RARITY_UNCOMMON);}
                case CardRarity.SuperRare:{return Get(StringID.CARD_RARITY_RARE);}
                case CardRarity.Legendary:{return Get(StringID.CARD_RARITY_LEGENDARY);}
                // Unmapped rarities return empty text.
                default:{ return string.Empty;}
            }
        }

        public static string GetStatusNameLocalizedText(CharacterStatus status)
        {
            switch(status)
            {
                case CharacterStatus.Confused:{ return Get(StringID.INGAME_STATUS_TITLE_CONFUSE);}
                case CharacterStatus.Poisoned:{ return Get(StringID.INGAME_STATUS_TITLE_POISON);}
                case CharacterStatus.Moonsicked:{ return Get(StringID.INGAME_NAME_STATUS_MOONSICKED);}
                // Any status other than the three listed, including none, shows the no-status
                // title.
                default:{return Get(StringID.INGAME_STATUS_TITLE_NO_STATUS);}
            }
        }

        public static string GetStatusDescriptionLocalizedText(CharacterStatus status)
        {
            switch(status)
            {
                case CharacterStatus.Confused:{ return Get(StringID.TOOLTIP_CARD_CONFUSED);}
                case CharacterStatus.Poisoned:{ return Get(StringID.TOOLTIP_CARD_POISONED);}
                case CharacterStatus.Moonsicked:{ return Get(StringID.TOOLTIP_CARD_MOONSICK);}
                // Unlike the title lookup, statuses without a tooltip give empty text.
                default:{return string.Empty;}
            }
        }

        public static string GetCardTypeLocalizedName(CardType cardType)
        {
            switch(cardType)
            {
                // Colorless cards are labelled with the RUSE text.
                case CardType.Colorless:{ return Get(StringID.CARDTYPE_RUSE);}
                case CardType.Weapon:{ return Get(StringID.CARDTYPE_WEAPON);}
                case CardType.Stance:{ return Get(StringID.CARDTYPE_STANCE);}
                case CardType.Item:{ return Get(StringID.CARDTYPE_ITEM);}
                default:{ return string.Empty;}
            }
        }

        public static string GetGameModeLocalizedName(GameMode gameMode)
        {
            switch(gameMode)
            {
                case GameMode.FriendDuel: { return Get(StringID.GAMEMODE_FRIEND_DUEL); }
                // Both practice modes share one label.
                case GameMode.BasicPractice: { return Get(StringID.GAMEMODE_PRACTICE); }
                case GameMode.RandomPractice: { return Get(StringID.GAMEMODE_PRACTICE); }
                case GameMode.DailyQuest: { return Get(StringID.GAMEMODE_QUEST); }
                case GameMode.RankedFight: { return Get(StringID.GAMEMODE_RANKED); }
                case GameMode.UnrankedFight: { return Get(StringID.GAMEMODE_UNRANKED); }
                default: { return string.Empty; }
            }
        }

        public static string GetLocalizedCraftMessage(ECraftValidity craftValidity)
        {
            switch(craftValidity)
            {
                case ECraftValidity.AlreadyOwnTwoCopies:
                    return Get(StringID.DECKBUILDER_CRAFT_NO_MORE_COPIES);
                case ECraftValidity.NewbieCard:
                    return Get(StringID.DECKBUILDER_CRAFT_NOT_DESTROYABLE_CARD);
                case ECraftValidity.NotEnoughCraftCurrency:
                    return Get(StringID.DECKBUILDER_CRAFT_NOT_ENOUGH_CRAFT_CURRENCY);
                case ECraftValidity.UnownedCard:
                    return Get(StringID.DECKBUILDER_CRAFT_NO_CARD_OWN);
                default:
                    // Unmapped validity values return this fixed English text.
                    return "CraftValidity not handled";
            }
        }

        public static string GetTutorialPlayerName(int missionIdx)
        {
            // Tutorial missions are numbered 1 to 3; any other index gets fixed English text
            // instead of a lookup.
            switch(missionIdx)
            {
                case 1: { return Get(StringID.TUTO_M01_PLAYER_NAME); }
                case 2: { return Get(StringID.TUTO_M02_PLAYER_NAME); }
                case 3: { return Get(StringID.TUTO_M03_PLAYER_NAME); }
                default:
                    return "Invalid player name";
            }
        }

        public static string GetTutorialOpponentName(int missionIdx)
        {
            switch(missionIdx)
            {
                case 1: { return Get(StringID.TUTO_M01_OPPONENTNAME); }
                case 2: { return Get(StringID.TUTO_M02_OPPONENTNAME); }
                case 3: { return Get(StringID.TUTO_M03_OPPONENTNAME); }
                default:
                    return "Invalid opponent name";
            }
        }

        public static string GetTutorialTitle(int missionIdx)
        {
            switch(missionIdx)
            {
                case 1: { return Get(StringID.PLAY_TUTORIAL_BTN_MISSION_01); }
                case 2: { return Get(StringID.PLAY_TUTORIAL_BTN_MISSION_02); }
                case 3: { return Get(StringID.PLAY_TUTORIAL_BTN_MISSION_03); }
                default:
                    return "Invalid Title";
            }
        }

        public static string GetTutorialDescription(int missionIdx)
        {
            switch(missionIdx)
            {
                case 1: { return Get(StringID.PLAY_TUTO_DESC_M01); }
                case 2: { return Get(StringID.PLAY_TUTO_DESC_M02); }
                case 3: { return Get(StringID.PLAY_TUTO_DESC_M03); }
                default:
                    return "Invalid Description";
            }
        }

        public static string GetTutorialIntroduction(int missionIdx, int sentenceIdx)
        {
            // Builds the key from the tutorial template, e.g. mission 1, sentence 4 gives
            // "TUTO_STORY_M01_04".
            var key = string.Format(TutorialIntroductionLocId, missionIdx.ToString(), sentenceIdx.ToString());
            return Get(key);
        }

        public static string GetMetadataRequestStatusLocErrorMessage(MetadataRequestStatus status , string gameVersion, string region)
        {
            // Only the region and version cases feed arguments into the message; the region
            // message takes the region alone, the others take version then region as {0} and {1}.
            switch(status)
            {
                case MetadataRequestStatus.NO_DATA:
                    return Get(StringID.ERROR_MSG_NO_METADATA_RECEIVED);
                case MetadataRequestStatus.BAD_DATA:
                    return Get(StringID.ERROR_MSG_CORRUPTED_METADATA);
                case MetadataRequestStatus.INVALID_REGION:
                    return GetFormat(StringID.ERROR_MSG_WRONG_REGION, region);
                case MetadataRequestStatus.UNKNOWN_VERSION:
                    return GetFormat(StringID.ERROR_MSG_WRONG_GAME_VERSION_AND_REGION, gameVersion, region);
                case MetadataRequestStatus.UNSUITABLE_BUILD_ENV:
                    return GetFormat(StringID.ERROR_MSG_BAD_ENVIRONMENT, gameVersion, region);
                case MetadataRequestStatus.FARM_NOT_FOUND:
                    return GetFormat(StringID.ERROR_MSG_NO_SERVER_FARM, gameVersion, region);
                default:
                    // Any other status, including ones not listed, falls back to the
                    // no-master-server-connection message.
                    return Get(StringID.ERROR_MSG_NO_MASTER_SERVER_CONNECTION);
            }
        }

        public static string GetLocalizedHint(int hint)
        {
            return GetLocalizedHint(hint, HintLocId);
        }

        public static string GetLocalizedNeutralHint(int hint)
        {
            return GetLocalizedHint(hint, NeutralHintLocId);
        }

        public static string GetLocalizedUselessHint(int hint)
        {
            return GetLocalizedHint(hint, UselessHintLocId);
        }

        private static string GetLocalizedHint(int hint, string locIdBase)
        {
            // The "00" format pads to at least two digits: 3 becomes "03", 123 stays "123".
            return Get(string.Format(locIdBase, hint.ToString("00")), CurrentLanguage);
        }

        public static string GetLocalizedTaskDescriptionFormat(TaskHolder task)
        {
            // Placeholders are replaced by exact, case-sensitive match, each occurrence of a token
            // being replaced. The Contains checks skip the extra lookups when a token is absent.
            string txt = GetLocalizedTaskDescription (task.DatabaseId);

            if (txt.Contains ("{card_type}")) 
            {
                // A card type with no mapping turns the token into empty text.
                txt = txt.Replace("{card_type}" , GetCardTypeLocalizedName(task.TaskParameters.RequiredCardType));
            }
            if (txt.Contains ("{game_mode}")) 
            {
                txt = txt.Replace ("{game_mode}" , GetGameModeLocalizedName(task.TaskParameters.RequiredGameMode));
            }
            if (txt.Contains ("{value}")) 
            {
                // MinValue is inserted as plain decimal text, e.g. "Win {value} games" with 3
                // becomes "Win 3 games".
                txt = txt.Replace ("{value}" , task.TaskParameters.MinValue.ToString());
            }
            if (txt.Contains ("{fury_name}")) 
            {
                // FuryCardValue is treated as a card index and resolved to that card's localized
                // name.
                txt = txt.Replace ("{fury_name}" , GetLocalizedCardName(task.TaskParameters.FuryCardValue));
            }

            return txt;
        }

        public static string GetLocalizedTaskTitleFormat(TaskHolder task)
        {
            // Titles come from the reward-screen key and additionally accept {character}, filled
            // from the required player class.
            string txt = GetLocalizedRewardScreenTitle (task.DatabaseId);
            
            if (txt.Contains ("{character}")) 
            {
                txt = txt.Replace("{character}", GetCharacterClassLocalizedName(task.TaskParameters.RequiredPlayerType));
            }
            if (txt.Contains ("{card_type}")) 
            {
                txt = txt.Replace ("{card_type}" , GetCardTypeLocalizedName(task.TaskParameters.RequiredCardType));
            }
            if (txt.Contains ("{game_mode}")) 
            {
                txt = txt.Replace ("{game_mode}" , GetGameModeLocalizedName(task.TaskParameters.RequiredGameMode));
            }
            if (txt.Contains ("{value}")) 
            {
                txt = txt.Replace ("{value}" , task.TaskParameters.MinValue.ToString());
            }
            if (txt.Contains ("{fury_name}")) 
            {
                txt = txt.Replace ("{fury_name}" , GetLocalizedCardName(task.TaskParameters.FuryCardValue));
            }
            
            return txt;
        }

        public static bool IsDefined(string stringLabel)
        {
            // Tests the label against the StringID enum through EnumUtils rather than against the
            // loaded table, so a defined label can still lack text.
            return EnumUtils.IsDefined<StringID>(stringLabel);
        }

        public static StringID StringToStringID(string stringLabel)
        {
            // Converts a label to the matching StringID through EnumUtils.
            return (StringID)EnumUtils.Str2Enum<StringID>(stringLabel);
        }

        private static string CheckSpecialStrings(string locTxt)
        {
            // Only a text equal to a key in _specialStrings is swapped; longer text containing "-"
            // is left alone.
            if(_specialStrings.ContainsKey(locTxt))
            {
                locTxt = _specialStrings[locTxt];
            }
            return locTxt;
        }
    }
}
