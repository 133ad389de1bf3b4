/*
 * Holds process-wide static state: game databases (cards, tasks, character classes, craft values,
 * bot names) read from JSON files in a Datas folder under Unity's temporary cache path, plus the
 * tracking event generator and the registered application supervisor. Each Load method fills its
 * cached field and the matching Save method writes that field back, doing nothing while it is
 * still null. The private conversion methods walk every card in the loaded card database, rewrite
 * rule actions in memory and then save the whole database, so LoadCardsDatabase must have run
 * first. OnApplicationInitialized must run before the pause and login notifications, which forward
 * to the tracking generator.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono;
using Assets.Scripts.NetworkClasses;
using FullSerializer;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.GameplayActions;
using UnityEngine;

namespace Assets.Scripts
{
  public static class Globals
  {
    private const string DecksPath = "Decks/";

    private static TrackingEventGenerator _trackingEventGenerator;

    // cache
    private static CardsListHolder _cardsDatabase;
    private static CharacterClassHolder _characterClassesDatabase;
    private static TasksListHolder _tasksDatabase;
    private static CraftValuesHolder _craftDatabase;
    private static BotNameHolder _botNames;
    private static ApplicationSupervisor _supervisor;
    private const string CardsDatabaseFile = "data.json";
    private const string TasksDatabaseFile = "tasks.json";
    private const string CharacterClassesDatabaseFile = "classes.json";
    private const string CraftDatabaseFile = "craft.json";
    private const string BotNamesDatabaseFile = "bot-names.json";
    public const string LocalisationFileLocation = "Localization/";

    /// <summary>
    /// Every data file path below is built from this one directory, computed once when the class is
    /// first used; deck paths share it too.
    /// </summary>
    private static readonly string BaseDataPath = Path.Combine(Application.temporaryCachePath, "Datas");

    public static CardsListHolder CardsDatabase
    {
      get
      {
        return _cardsDatabase;
      }
    }

    public static TasksListHolder TasksDatabase
    {
      get
      {
        return _tasksDatabase;
      }
    }

    public static CharacterClassHolder CharacterClassesDatabase
    {
      get
      {
        return _characterClassesDatabase;
      }
    }

    public static CraftValuesHolder CraftDatabase
    {
      get
      {
        return _craftDatabase;
      }
    }

    public static BotNameHolder BotNames
    {
      get
      {
        return _botNames;
      }
    }

    public static TrackingEventGenerator TrackingEventGenerator
    {
      get
      {
        return _trackingEventGenerator;
      }
    }

    public static ApplicationSupervisor ApplicationSupervisor
    {
      get
      {
        return _supervisor;
      }
    }

    /// <summary>
    /// Loads the card database from file
    /// </summary>
    public static void LoadCardsDatabase()
    {
      // Once loaded, the database is not reread; FlushCardsDatabase is the only place that clears
      // it, so the next call reads the file again.
      if (_cardsDatabase != null)
      {
        return;
      }
      // The field is set before the file is read, so if ReadAllText throws (for example on a
      // missing file) the field stays non-null and later Load calls return early with this empty
      // holder.
      _cardsDatabase = new CardsListHolder();
      string fileName = GetCardsDatabaseFilePath();
      string cardDatabaseText = File.ReadAllText(fileName);
      fsData cardData = fsJsonParser.Parse(cardDatabaseText);

      fsSerializer liquidSerializer = new fsSerializer();
      // The serializer fills the instance passed by ref, so the cached field receives the parsed
      // cards.
      liquidSerializer.TryDeserialize(cardData, ref _cardsDatabase);
    }

    /// <summary>
    /// Save the card database into file
    /// </summary>
    public static void SaveCardsDatabase()
    {
      // Without a loaded database there is nothing to write, so the file on disk is left
      // untouched.
      if (_cardsDatabase == null)
      {
        return;
      }
      SaveCardsDatabaseInto(GetCardsDatabaseFilePath());
    }

    private static void SaveCardsDatabaseInto(string fileName)
    {
      fsSerializer serializer = new fsSerializer();
      fsData encodedData;
      // AssertSuccess throws when serialization fails, and that happens before the file is opened,
      // so a failed save leaves the previous file as it was.
      serializer.TrySerialize(_cardsDatabase, out encodedData).AssertSuccess();
      // WriteAllText replaces the whole file with the new JSON text.
      File.WriteAllText(fileName, encodedData.ToString());
    }

    /// <summary>
    /// Writes the in-memory cards to Backup/data.json.bak, a path relative to the process working
    /// directory rather than the data folder, then drops the cache so the next LoadCardsDatabase
    /// reads the data file again.
    /// </summary>
    public static void FlushCardsDatabase()
    {
      if (!Directory.Exists("Backup"))
      {
        Directory.CreateDirectory("Backup");
      }
      SaveCardsDatabaseInto("Backup/" + CardsDatabaseFile + ".bak");
      // Cleared only after the backup is written, so from here SaveCardsDatabase does nothing
      // until the next load.
      _cardsDatabase = null;
    }

    public static void LoadTasksDatabase()
    {
      if (_tasksDatabase != null)
      {
        return;
      }
      // Same pattern as the card loader: the holder is assigned before reading, then filled by
      // ref.
      _tasksDatabase = new TasksListHolder();
      string fileName = GetTaskDatabaseFilepath();
      string taskDataText = File.ReadAllText(fileName);
      fsData taskData = fsJsonParser.Parse(taskDataText);

      fsSerializer liquidSerializer = new fsSerializer();
      liquidSerializer.TryDeserialize(taskData, ref _tasksDatabase);
    }

    /// <summary>
    /// Save the task database into file
    /// </summary>
    public static void SaveTasksDatabase()
    {
      if (_tasksDatabase == null)
      {
        return;
      }
      SaveTasksDatabaseInto(GetTaskDatabaseFilepath());
    }

    private static void SaveTasksDatabaseInto(string fileName)
    {
      // With cycle optimization off, FullSerializer writes each referenced object in full instead
      // of emitting reference ids for objects it has already written.
      fsSerializer serializer = new fsSerializer { UseCycleOptimization = false };
      fsData encodedData;
      serializer.TrySerialize(_tasksDatabase, out encodedData).AssertSuccess();
      File.WriteAllText(fileName, encodedData.ToString());
    }

    /// <summary>
    /// Same load-once pattern as the card loader, reading classes.json from the data folder.
    /// </summary>
    public static void LoadCharacterClasses()
    {
      if (_characterClassesDatabase != null)
      {
        return;
      }
      _characterClassesDatabase = new CharacterClassHolder();
      string fileName = GetClassDatabaseFilepath();
      string classDatabaseText = File.ReadAllText(fileName);
      fsData classeData = fsJsonParser.Parse(classDatabaseText);

      fsSerializer liquidSerializer = new fsSerializer();
      liquidSerializer.TryDeserialize(classeData, ref _characterClassesDatabase);
    }

    /// <summary>
    /// Save the character classes database into file
    /// </summary>
    public static void SaveCharacterClasses()
    {
      if (_characterClassesDatabase == null)
      {
        return;
      }
      fsData jsonData;
      fsSerializer liquidSerializer = new fsSerializer();
      liquidSerializer.TrySerialize(_characterClassesDatabase, out jsonData).AssertSuccess();
      string fileName = GetClassDatabaseFilepath();
      File.WriteAllText(fileName, jsonData.ToString());
    }

    public static void LoadCraftDatas()
    {
      if (_craftDatabase != null)
      {
        return;
      }
      _craftDatabase = new CraftValuesHolder();
      // Craft data sits in the same data folder as the other databases; GetCraftDatabaseFilepath
      // builds this same path.
      string fileName = InDataPath(CraftDatabaseFile);
      string craftDatabaseText = File.ReadAllText(fileName);
      fsData craftData = fsJsonParser.Parse(craftDatabaseText);

      fsSerializer liquidSerializer = new fsSerializer();
      liquidSerializer.TryDeserialize(craftData, ref _craftDatabase);
    }

    public static void SaveCraftDatabase()
    {
      if (_craftDatabase == null)
      {
        return;
      }
      fsData jsonData;
      fsSerializer liquidSerializer = new fsSerializer();
      liquidSerializer.TrySerialize(_craftDatabase, out jsonData).AssertSuccess();
      string fileName = InDataPath(CraftDatabaseFile);
      File.WriteAllText(fileName, jsonData.ToString());
    }

    /// <summary>
    /// Unlike the other loaders, this one has no already-loaded check, so each call rereads
    /// bot-names.json and decodes it into the cached field.
    /// </summary>
    public static void LoadBotNames()
    {
      string fileName = InDataPath(BotNamesDatabaseFile);
      string botNamesDatabaseText = File.ReadAllText(fileName);
      JsonUtils.Decode(botNamesDatabaseText, ref _botNames);
    }

    public static string[] GatherDataFiles()
    {
      // Searches the data folder and all its subfolders for .json files, which includes the
      // database files and the per-language localisation files stored there; GetFiles throws if
      // the folder does not exist.
      string[] dataPathFiles = Directory.GetFiles(BaseDataPath, "*.json", SearchOption.AllDirectories);
      return dataPathFiles;
    }

    /// <summary>
    /// These checks probe the same path that the matching Save method writes to.
    /// </summary>
    public static bool IsCardsDatabaseFileWritable()
    {
      return IsFileWritable(GetCardsDatabaseFilePath());
    }

    public static bool IsCharacterClassesFileWritable()
    {
      return IsFileWritable(GetClassDatabaseFilepath());
    }

    public static bool IsTasksDatabaseFileWritable()
    {
      return IsFileWritable(GetTaskDatabaseFilepath());
    }

    public static bool IsCraftDatabaseFileWritable()
    {
      return IsFileWritable(GetCraftDatabaseFilepath());
    }

    private static bool IsFileWritable(string fileName)
    {
      try
      {
        // File.OpenWrite creates the file when it is absent and otherwise opens it without
        // truncating, so the probe can leave an empty file behind but never changes existing
        // content.
        Stream file = File.OpenWrite(fileName);
        file.Close();
        return true;
      }
      catch
      {
        // Any exception, such as a missing directory, denied permission or a lock held by another
        // process, is reported as not writable.
        return false;
      }
    }

    public static void LoadBasicDecks()
    {
      DeckManager.EnsureDefault();
    }

    /// <summary>
    /// One generator shared by the whole class, created during static initialization.
    /// </summary>
    private static readonly System.Random RNG = new System.Random();
    public static string DATA_HASH = null;

    /// <summary>
    /// Returns a random arena
    /// </summary>
    /// <returns></returns>
    public static EArena GetRandomArena()
    {
      // Next(3) returns 0, 1 or 2, so only EArena values 0, 1 and 2 are ever produced.
      return (EArena)RNG.Next(3);
    }

    public static bool IsRunningOnMobile()
    {
      return true;
    }

    public static string GetClassDatabaseFilepath()
    {
      return InDataPath(CharacterClassesDatabaseFile);
    }

    public static string GetCraftDatabaseFilepath()
    {
      return InDataPath(CraftDatabaseFile);
    }

    public static string GetTaskDatabaseFilepath()
    {
      return InDataPath(TasksDatabaseFile);
    }

    private static string InDataPath(string filename)
    {
      // Path.Combine inserts the platform's separator; the cards and localisation getters combine
      // the same folder directly instead of calling this helper.
      return Path.Combine(BaseDataPath, filename);
    }

    public static string GetCardsDatabaseFilePath()
    {
      string fileName = CardsDatabaseFile;
      return Path.Combine(BaseDataPath, fileName);
    }

    public static string GetLocalisationFilePath(Language lng)
    {
      // The enum member's name becomes the file name, so renaming a Language member changes which
      // file is looked up.
      string fileName = lng.ToString() + ".json";
      return Path.Combine(BaseDataPath, fileName);
    }

    public static string GetDeckDirectoryPath()
    {
      // Decks live directly in the data folder rather than in a subfolder.
      return BaseDataPath;
    }

    public static void RegisterApplicationSupervisor(ApplicationSupervisor supervisor)
    {
      // Replaces any previously registered supervisor; the getter returns null until this has been
      // called.
      _supervisor = supervisor;
    }

    #region Debug methods

    private static void OutputUpToMoveActions()
    {
      Debug.Log("Checking UpTo move actions");
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          MoveGameplayActionHolder action = rule.GameplayAction as MoveGameplayActionHolder;
          if (action != null)
          {
          }
        }
      }
    }

    /// <summary>
    /// Logs each card that has a rule whose attack trigger is of type Backstab with Player set to
    /// Opponent.
    /// </summary>
    private static void OutputRiposteCards()
    {
      Debug.Log("Checkingriposte cards");
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          AttackTriggerHolder trigger = rule.Trigger as AttackTriggerHolder;
          
          if (trigger != null && trigger.AttackType == AttackType.Backstab && trigger.Player == PlayerType.Opponent)
          {
            Debug.Log("Card " + card.DatabaseId);
          }
        }
      }
    }

    /// <summary>
    /// Logs each card that has a burn-effect rule whose trigger is anything other than an equip
    /// trigger.
    /// </summary>
    private static void OutputBurnEffectsCards()
    {
      Debug.Log("Checking burn effects cards");
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          if (!(rule.Trigger is EquipTriggerHolder) && rule.BurnEffect)
          {
            Debug.Log("Card " + card.DatabaseId);
          }
        }
      }
    }

    private static void OutputReachEmptyDurabilityCards()
    {
      Debug.Log("Checking rach empty durability effects cards");
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          if (rule.Trigger is CardAbilityTriggerHolder)
          {
            CardAbilityTriggerHolder trigger = rule.Trigger as CardAbilityTriggerHolder;
          }
        }
      }
    }

    private static void OutputRandomMoveActions()
    {
      Debug.Log("Checking Random move actions");
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          MoveGameplayActionHolder action = rule.GameplayAction as MoveGameplayActionHolder;
          if (action != null)
          {
          }
        }
      }
    }

    private static void OutputStrengthAndRangeAndSpeedAttributeActions()
    {
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          MoveGameplayActionHolder action = rule.GameplayAction as MoveGameplayActionHolder;
          if (action != null)
          {
            if (action.StepType != MoveStepType.OpponentAttribute && action.StepType == MoveStepType.PlayerAttribute)
            {
            }
          }
          InflictDamageGameplayActionHolder damageAction = rule.GameplayAction as InflictDamageGameplayActionHolder;
          if (damageAction != null)
          {
          }
        }
      }
    }

    #endregion

    #region Database conversion methods

    private static void ConvertReachEmptyDurabilityCards()
    {
      Debug.Log("Updating reach emty durability actions");
      int bbm = 0;
      int cardCount = 0;
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        bool cardUpdated = false;
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          CardAbilityTriggerHolder trigger = rule.Trigger as CardAbilityTriggerHolder;
          if (trigger != null)
          {
          }
        }
        if (cardUpdated)
        {
          cardCount++;
        }
      }
      Debug.Log("Updated triggers : " + bbm + " on " + cardCount + " cards");
      SaveCardsDatabase();
    }

    private static void ConvertAllPaidAbilityCardsAndUpdateFadingParameter()
    {
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        foreach (GameplayRuleHolder rule in card.Rules)
        {
          CardAbilityTriggerHolder trigger = rule.Trigger as CardAbilityTriggerHolder;
          if (trigger != null)
          {
            if (trigger.AbilityType == Triggers.CardAbilityType.PaidAbility && card.ActivationType == CardActivationType.Pay)
            {
              card.ActivationType = CardActivationType.Pay;
            }
          }
        }
      }
      SaveCardsDatabase();
    }

    /// <summary>
    /// Resets every absorb-damage action to a constant base value, with Player as owner and Moves
    /// as reference attribute, then saves; bbm counts the actions changed and ccm counts cards with
    /// at least one, so a card with two absorb actions adds 2 and 1.
    /// </summary>
    private static void ConvertArmorActions()
    {
      Debug.Log("Updating armor actions");
      int ccm = 0;
      int bbm = 0;

      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        bool cardUpdated = false;
        // OfType keeps only actions of this runtime type and skips rules whose action is null.
        foreach (AbsorbDamageGameplayActionHolder actionHolder in card.Rules.Select(rule => rule.GameplayAction).OfType<AbsorbDamageGameplayActionHolder>())
        {
          actionHolder.BaseValueType = ActionValueType.Constant;
          actionHolder.BaseAttributeOwner = PlayerType.Player;
          actionHolder.BaseReferenceAttributeType = AttributeType.Moves;
          cardUpdated = true;
          bbm++;
        }
        if (cardUpdated)
        {
          ccm++;
        }
      }
      Debug.Log("Updated actions : " + bbm + " on " + ccm + " cards");
      SaveCardsDatabase();
    }

    /// <summary>
    /// Same rewrite and counting as ConvertArmorActions, applied to heal actions.
    /// </summary>
    private static void ConvertHealActions()
    {
      Debug.Log("Updating heal actions");
      int ccm = 0;
      int bbm = 0;

      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        bool cardUpdated = false;
        foreach (HealGameplayActionHolder actionHolder in card.Rules.Select(rule => rule.GameplayAction).OfType<HealGameplayActionHolder>())
        {
          actionHolder.BaseValueType = ActionValueType.Constant;
          actionHolder.BaseAttributeOwner = PlayerType.Player;
          actionHolder.BaseReferenceAttributeType = AttributeType.Moves;
          cardUpdated = true;
          bbm++;
        }
        if (cardUpdated)
        {
          ccm++;
        }
      }
      Debug.Log("Updated actions : " + bbm + " on " + ccm + " cards");
      SaveCardsDatabase();
    }

    /// <summary>
    /// Only the base attribute owner is reset here; the value type and reference attribute are left
    /// as they are.
    /// </summary>
    private static void ConvertInflictDamageActions()
    {
      Debug.Log("Updating inflict damage actions");
      int ccm = 0;
      int bbm = 0;
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        bool cardUpdated = false;
        foreach (InflictDamageGameplayActionHolder actionHolder in card.Rules.Select(rule => rule.GameplayAction).OfType<InflictDamageGameplayActionHolder>())
        {
          actionHolder.BaseAttributeOwner = PlayerType.Player;
          cardUpdated = true;
          bbm++;
        }
        if (cardUpdated)
        {
          ccm++;
        }
      }
      Debug.Log("Updated actions : " + bbm + " on " + ccm + " cards");
      SaveCardsDatabase();
    }

    private static void ConvertSetWeaponActions()
    {
      Debug.Log("Updating set weapon actions");
      int ccm = 0;
      int bbm = 0;

      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        bool cardUpdated = false;
        foreach (ModifyCardGameplayActionHolder actionHolder in card.Rules.Select(rule => rule.GameplayAction).OfType<ModifyCardGameplayActionHolder>())
        {
          // Actions with other modification types are skipped and not counted.
          if (actionHolder.ModificationType == CardModificationType.SetWeaponValue)
          {
            actionHolder.BaseAttributeOwner = PlayerType.Player;
            cardUpdated = true;
            bbm++;
          }
        }
        if (cardUpdated)
        {
          ccm++;
        }
      }
      Debug.Log("Updated actions : " + bbm + " on " + ccm + " cards");
      SaveCardsDatabase();
    }

    private static void ConvertActivationType()
    {
      Debug.Log("Updating activation types");
      int count = 0;
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
      }
      Debug.Log("Updated cards : " + count);
      SaveCardsDatabase();
    }

    /// <summary>
    /// Sets the base attribute owner of every stat modifier action to Player and counts them like
    /// the armor conversion.
    /// </summary>
    private static void ConvertStatModifierActions()
    {
      Debug.Log("Updating stat modifier actions");
      int ccm = 0;
      int bbm = 0;

      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        bool cardUpdated = false;
        foreach (StatModifierActionHolder actionHolder in card.Rules.Select(rule => rule.GameplayAction).OfType<StatModifierActionHolder>())
        {
          actionHolder.BaseAttributeOwner = PlayerType.Player;
          cardUpdated = true;
          bbm++;
        }
        if (cardUpdated)
        {
          ccm++;
        }
      }
      Debug.Log("Updated actions : " + bbm + " on " + ccm + " cards");
      SaveCardsDatabase();
    }

    private static void ConvertStrengthAndRangeStatModifiersIntoAttackActions()
    {
    }

    /// <summary>
    /// Retargets attribute-based stat modifiers and attribute-relative move steps to the Moves
    /// attribute; other modifier and step types keep their settings.
    /// </summary>
    private static void ConvertSpeedAttributesIntoMoves()
    {
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        List<GameplayRuleHolder> rules = card.Rules.ToList();
        foreach (GameplayRuleHolder rule in rules)
        {
          StatModifierActionHolder statAction = rule.GameplayAction as StatModifierActionHolder;
          if (statAction != null)
          {
            if (statAction.ModifierType == ModifierType.Attribute)
            {
              statAction.Attribute = AttributeType.Moves;
            }
          }
          MoveGameplayActionHolder move = rule.GameplayAction as MoveGameplayActionHolder;
          if (move != null)
          {
            if (move.StepType == MoveStepType.OpponentAttribute || move.StepType == MoveStepType.PlayerAttribute)
            {
              move.ReferenceAttribute = AttributeType.Moves;
            }
          }
        }
      }
      SaveCardsDatabase();
    }

    private static void ConvertVisualDamageType()
    {
    }

    private static void ConvertInjuryDamage()
    {
    }

    /// <summary>
    /// Every special-skill stat modifier is switched to IgnoreMoveMalus, whatever skill it had
    /// before.
    /// </summary>
    private static void ConvertIgnoreSpeedMalus()
    {
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        List<GameplayRuleHolder> rules = card.Rules.ToList();
        foreach (GameplayRuleHolder rule in rules)
        {
          StatModifierActionHolder statModifier = rule.GameplayAction as StatModifierActionHolder;

          if (statModifier != null)
          {
            if (statModifier.ModifierType == ModifierType.SpecialSkill)
            {
              statModifier.SpecialSkill = SpecialSkill.IgnoreMoveMalus;
            }
          }
        }
      }
      SaveCardsDatabase();
    }

    /// <summary>
    /// Unreleased cards get CardSet.Unreleased; released Common cards get Noobie, and released
    /// cards of any other rarity get Hero.
    /// </summary>
    private static void InitializeCardSetParameter()
    {
      foreach (CardHolder card in _cardsDatabase.Cards)
      {
        CardSet cs = CardSet.Unreleased;
        if (card.Released)
        {
          cs = card.Rarity == CardRarity.Common ? CardSet.Noobie : CardSet.Hero;
        }
        card.CardSet = cs;
      }
      SaveCardsDatabase();
    }

    private static void UpdateCardRarity()
    {
    }

    #endregion

    /// <summary>
    /// Grows linearly with level: level 0 needs 20, level 1 needs 33, level 10 needs 150.
    /// </summary>
    public static int XpNeedToLevelUp(int level)
    {
      return 20 + level*13;
    }

    public static void OnApplicationInitialized()
    {
      // Must run before OnApplicationPause or OnPlayerLoggedIn, which call into this field
      // directly, so calling them earlier throws a NullReferenceException.
      _trackingEventGenerator = new TrackingEventGenerator();
    }

    public static void OnApplicationPause(bool applicationIsLosingFocus)
    {
      _trackingEventGenerator.OnApplicationPause(applicationIsLosingFocus);
    }

    public static void OnPlayerLoggedIn()
    {
      _trackingEventGenerator.OnPlayerLoggedIn();
    }

    /// <summary>
    /// Maps Unity's reachability state to a short label; any value not listed here yields unknown.
    /// </summary>
    public static string GetConnectionType()
    {
      switch (Application.internetReachability)
      {
        case NetworkReachability.NotReachable:
          return "none";
        case NetworkReachability.ReachableViaCarrierDataNetwork:
          return "carrier";
        case NetworkReachability.ReachableViaLocalAreaNetwork:
          return "wifi";
        default:
          return "unknown";
      }
    }
  }
}
