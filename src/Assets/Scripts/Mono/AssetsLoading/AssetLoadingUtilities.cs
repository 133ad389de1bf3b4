/*
 * Maps game values such as character classes, arenas, card types, damage types and statuses onto
 * asset bundle identifiers and asset names, then hands each request to AssetBundleManager. The
 * group load methods issue a fixed number of bundle requests with one shared callback and return
 * that number, so a caller can compare callback arrivals against it. Release methods cover exactly
 * the bundles this class requests through LoadManualAssetBundle, while Unload methods drop bundles
 * directly. Single-asset getters build a name from a format constant, pick the bundle from a
 * switch or a fixed identifier, and call LoadAssetSync. Several mapping switches throw on values
 * they do not list, so a new class or arena has to be added to each of them.
 */
using System;
using System.IO;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Mono.FX;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Session;
using Assets.Scripts.Mono.SpriteSheetsHolders.Common;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.SpriteSheetsHolders.Menus;
using UnityEngine;

namespace Assets.Scripts.Mono.AssetsLoading
{
    /// <summary>
    /// Holds no fields: every member is a constant or a static method, so calls depend only on
    /// their arguments and on AssetBundleManager.
    /// </summary>
    public static class AssetLoadingUtilities
    {
        // Paths and names
        public const string StreamingAssetsPath = "Assets/StreamingAssets/" + "AssetBundles";
        /// <summary>
        /// Subfolder names returned by GetPlatformFromRuntimePlatform for the three player
        /// platforms it recognises.
        /// </summary>
        public const string WindowsDirectory = "Windows";
        public const string AndroidDirectory = "Android";
        public const string IosDirectory = "iOS";
        
        /// <summary>
        /// Names containing {0} or {1} are string.Format patterns filled by the helper methods
        /// below; names without placeholders are used as literal asset names.
        /// </summary>
        private const string Card3DPrefabName = "Card_Template";
        private const string Card2DPrefabName = "Card_Template_2D";
        /// <summary>
        /// Textures and materials are named differently: with Weapon the texture is
        /// Card_Layout_Weapon_DA (foil Card_Layout_Weapon_FOIL_DA), and the material is
        /// Card_Layout_Weapon (foil Card_Layout_Weapon_Foil).
        /// </summary>
        private const string CardTextureLayoutName = "Card_Layout_{0}_DA";
        private const string CardTextureLayoutFoilName = "Card_Layout_{0}_FOIL_DA";
        private const string CardLayoutName = "Card_Layout_{0}";
        private const string CardLayoutFoilName = "Card_Layout_{0}_Foil";
        public const string Card2DLayoutBaseMatName = "Card2D_Layout_Base";
        public const string Card2DLayoutLockedMatName = "Card2D_Layout_Locked";
        private const string Card2DLayoutFoilName = "Card2D_Layout_{0}_Foil";

        private const string CardLocketName = "Card_Locket_{0}";
        public const string GreenGlowMatName = "FX_greenGlow_Available";
        public const string Card2DTuggingMatName = "FX_Card2D_Tugging_Layout";
        /// <summary>
        /// {0} receives a card id with no padding, so card 12 gives 12_Locket and 12_Mini.
        /// </summary>
        private const string CardLocketTextureName = "{0}_Locket";
        private const string CardMiniTextureName = "{0}_Mini";
        private const string CardMiniTrapTextureName = "Trap_Mini";

        private const string TrapPrefabName = "TrapBox";
        public const string MoveFxPrefabName = "FX_Move_Smoke";
        public const string TeleportFxPrefabName = "FX_Teleport_Smoke";
        public const string GuardFxPrefabName = "FX_Guard";
        /// <summary>
        /// Filled with the ERabbidStatFx name by GetCharacterStatsFxPrefabName; GetStatFxPrefabName
        /// uses its own switch and other constants instead.
        /// </summary>
        private const string StatFxPrefabNameBase = "FX_Character_{0}";

        public const string CursedSlotFxPrefabName = "FX_HUD_Slot_Cursed";
        public const string FrozenSlotFxPrefabName = "FX_HUD_Slot_Frozen";
        public const string CounterSlotFxPrefabName = "FX_HUD_Slot_Counter";
        public const string DoubleStrikeSlotFxPrefabName = "FX_HUD_Slot_DoubleStrike";
        public const string SlotShineFxPrefabName = "FX_HUD_Slot_Shine";
        public const string SlotCrushFxPrefabName = "FX_HUD_Slot_Crush";
        public const string ZoomFightFxPrefabName = "FX_HUD_ZoomFight";
        public const string FuryVsFxPrefabName = "FX_HUD_FuryVS";
        private const string ProjectileFxPrefabNameBase = "FX_Projectile_{0}";
        private const string HitFxPrefabNameBase = "FX_Hit_{0}";
        private const string HitLowFxPrefabNameBase = "FX_Hit_{0}_Low";
        private const string EmissionFxPrefabNameBase = "FX_Emission_{0}";
        private const string EndTurnExplosionPrefabName = "FX_HUD_Button_EndTurn_Explosion";
        private const string CharacterHealedFxPrefabName = "FX_Heal";
        private const string CharacterGainMoveFxPrefabName = "FX_GainMove";
        private const string CharacterGainArmorFxPrefabName = "FX_GainArmor";
        private const string TilePlayerTrapFxPrefabName = "FX_Trap_Player";
        private const string TileOpponentTrapFxPrefabName = "FX_Trap_Opponent";
        private const string TrapExplosionFxPrefabName = "FX_Trap_Explosion";
        private const string TrapVanishedFxPrefabName = "FX_Trap_Vanish";
        private const string PlayerDiscardTrailPrefabNameBase = "Trail_P1_Discard_{0}";
        private const string HitToyFxPrefabName = "FX_HitToy";
        private const string MenuGoldFxPrefabNameBase = "FX_Menu_{0}";
        
        private const string WeaponPrefabNameBase = "Weapon_{0}";

        /// <summary>
        /// The class name is upper-cased and the index padded to two digits, so Wizard with 2 gives
        /// WIZARD_FURY_02; ClassFurySpriteName keeps the enum casing instead.
        /// </summary>
        private const string SessionFurySpriteName = "{0}_FURY_{1}";
        private const string ClassFurySpriteName = "Class_Fury_{0}_{1}";

        private const string GhostPrefabName = "Naked";

        private const string StoryboardPrefabName = "AnimatedIntroduction";
        
        /// <summary>
        /// The Alt names are built by compile-time concatenation, so the placeholder stays before
        /// the suffix: Class_Choice_{0}_Alt.
        /// </summary>
        private const string ClassAltSuffix = "_Alt";
        private const string ClassChoiceSpriteName = "Class_Choice_{0}";
        private const string ClassChoiceAltSpriteName = "Class_Choice_{0}" + ClassAltSuffix;
        private const string ClassVersusSpriteName = "Class_VS_{0}";
        private const string ClassVersusAltSpriteName = "Class_VS_{0}" + ClassAltSuffix;

        private const string CardRarityIconsSpriteSheetName = "RarityIconsSpriteSheet";
        private const string CurrencyItemIconPrefabName = "CurrencyItemIcons";
        private const string RankIconsSpriteSheetName = "RankIconsSpriteSheet";
        private const string RewardIconsSpriteSheetName = "RewardIconsSpriteSheet";

        private const string LoadingScreenPrefabName = "LoadingScreen";


        /// <summary>
        /// Get platform asset bundle directory
        /// </summary>
        /// <returns></returns>
        public static string GetPlatformName()
        {
            // Yields null on any platform outside Android, iPhone player and Windows player, the
            // Unity editor included; Path.Combine throws on a null argument, so a caller building
            // a path from this must check first.
            return GetPlatformFromRuntimePlatform(Application.platform);
        }

        /// <summary>
        /// Asset bundles directory for the patched version
        /// </summary>
        /// <returns></returns>
        public static string GetPatchDirectory()
        {
            // Only AssetBundles is appended to Application.temporaryCachePath; no platform
            // subfolder is added here, so GetPlatformName is a separate step.
            return Path.Combine(Application.temporaryCachePath,"AssetBundles");
        }

        /// <summary>
        /// Return the name of the sub directory corresponding to the given unity platform
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        private static string GetPlatformFromRuntimePlatform(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return AndroidDirectory;
                case RuntimePlatform.IPhonePlayer:
                    return IosDirectory;
                case RuntimePlatform.WindowsPlayer:
                    return WindowsDirectory;
                // Editors, macOS, Linux and every other RuntimePlatform value fall through to null
                // rather than throwing.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Load resource common to all session (in case the session is between two different characters)
        /// Start loading resource only if not already loaded.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns>Number of items to load. 'Items' consist of every asset from an asset bundle. </returns>
        public static int LoadCharacterGenericAssetBundles(LoadAssetBundleDlg callback)
        {
            AssetBundleManager.LoadAssetBundle(EAssetBundle.characters, callback);
            AssetBundleManager.LoadAssetBundle(EAssetBundle.cardsgeneric, callback);
            // genericanims goes through LoadManualAssetBundle, unlike the two bundles above, and
            // is the shared bundle that ReleaseCharacterBundles releases.
            AssetBundleManager.LoadManualAssetBundle(EAssetBundle.genericanims, callback);

            // The count equals the three requests issued above, each with the same callback;
            // adding or removing a request means changing this number too.
            return 3;
        }

        /// <summary>
        /// Load resources for specified class (bundle for prefab, bundle for sounds, ...)
        /// If already loaded, do nothing.
        /// </summary>
        /// <param name="classType"></param>
        /// <returns>Number of items to load. 'Items' consist of every asset from an asset bundle. </returns>
        public static int LoadCharacterAssetBundles(CharacterClassType classType, LoadAssetBundleDlg callback)
        {
            // The animation lookup throws for None before anything is requested. For PeonMedieval
            // the three requests are knightanims, peon and cardsgeneric, so they can name bundles
            // already requested for a Knight opponent or by LoadCharacterGenericAssetBundles.
            AssetBundleManager.LoadManualAssetBundle(GetBundleIdForCharacterAnimations(classType), callback);
            AssetBundleManager.LoadAssetBundle(GetBundleIdForCharacter(classType), callback);
            AssetBundleManager.LoadAssetBundle(GetSpecificCardAssetBundle(classType), callback);

            // Counts requests, not distinct bundles: calling this for both players of the same
            // class returns 3 each time.
            return 3;
        }

        /// <summary>
        /// Release resource common to all session (allow unload) as well as the two players class.
        /// </summary>
        /// <param name="player1"></param>
        /// <param name="player2"></param>
        public static void ReleaseCharacterBundles(CharacterClassType player1, CharacterClassType player2)
        {
            // The shared animation bundle is released once per call, however many classes are
            // involved.
            AssetBundleManager.ReleaseBundle(EAssetBundle.genericanims);

            ReleaseCharacterBundlesFor(player1);
            // Both players of the same class map to the same animation bundle, so the comparison
            // keeps that bundle from being released twice in one call.
            if (player2 != player1) { ReleaseCharacterBundlesFor(player2); }
        }

        /// <summary>
        /// Allow for asset bundles unload of the specified character
        /// </summary>
        /// <param name="classType"></param>
        private static void ReleaseCharacterBundlesFor(CharacterClassType classType)
        {
            // Only the animation bundle is released; the character and card bundles of the class
            // are left to UnloadCharacterAssetBundles and UnloadCardLocketsBundle.
            AssetBundleManager.ReleaseBundle(GetBundleIdForCharacterAnimations(classType));
        }

        /// <summary>
        /// Unload assets of the class of the player and the opponent.
        /// </summary>
        public static void UnloadCharactersAndCardsAssetBundles(CharacterClassType playerClass, CharacterClassType opponentClass)
        {
            // Per-class bundles are unloaded in between the shared ones: genericanims first, then
            // each class, then cardsgeneric and characters at the end.
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.genericanims);

            UnloadCharacterAssetBundles(playerClass);
            // The player's card bundle is unloaded without the cardsgeneric check made for the
            // opponent below.
            UnloadCardLocketsBundle(playerClass);

            if (opponentClass != playerClass)
            {
                UnloadCharacterAssetBundles(opponentClass);
                
                // PeonMedieval and None map to cardsgeneric, which is unloaded a few lines later
                // anyway, so the opponent's card bundle is skipped in that case.
                if (GetSpecificCardAssetBundle(opponentClass) != EAssetBundle.cardsgeneric) { UnloadCardLocketsBundle(opponentClass); }
            }

            AssetBundleManager.UnloadAssetBundle(EAssetBundle.cardsgeneric);
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.characters);
        }

        /// <summary>
        /// Unload assets of the given class
        /// </summary>
        /// <param name="classType"></param>
        public static void UnloadCharacterAssetBundles(CharacterClassType classType)
        {
            // The animation lookup runs first and throws for None, so for that value neither
            // bundle is unloaded.
            AssetBundleManager.UnloadAssetBundle(GetBundleIdForCharacterAnimations(classType));
            AssetBundleManager.UnloadAssetBundle(GetBundleIdForCharacter(classType));
        }

        /// <summary>
        /// Return the loaded prefab of the character of the given class
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public static RabbidCharacter LoadCharacterPrefab(CharacterClassType classType)
        {
            // None resolves to the characters bundle here, but GetCharacterPrefabName throws for
            // None, so the call still fails for it.
            EAssetBundle assetBundle = GetBundleIdForCharacter(classType);
            string characterName = GetCharacterPrefabName(classType);
            return AssetBundleManager.LoadAssetSync<RabbidCharacter>(assetBundle, characterName);
        }

        /// <summary>
        /// Return the loaded prefab of the ghost
        /// </summary>
        /// <returns></returns>
        public static GhostScript LoadGhostPrefab()
        {
            // The ghost prefab sits in the shared characters bundle rather than in a class bundle,
            // so it does not depend on which classes are loaded.
            return AssetBundleManager.LoadAssetSync<GhostScript>(EAssetBundle.characters, GhostPrefabName);
        }

        /// <summary>
        /// Return the loaded prefab of the fx corresponnding to the given stat
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        public static GameObject LoadCharacterStatFxPrefab(ERabbidStatFx stat)
        {
            // The name comes from StatFxPrefabNameBase, so Life gives FX_Character_Life, whereas
            // LoadStatFxPrefab gives FX_Heal for the same value.
            return AssetBundleManager.LoadAssetSync<GameObject>(EAssetBundle.fx, GetCharacterStatsFxPrefabName(stat));
        }

        public static Sprite LoadCharacterSessionFurySprite(CharacterClassType classType, int furyIdx)
        {
            EAssetBundle asset = GetBundleIdForCharacter(classType);
            // Knight with 0 gives KNIGHT_FURY_00: the index is used as passed, unlike
            // LoadClassFurySprite which adds one. The 00 format pads to at least two digits, so
            // 123 stays 123.
            string characterName = string.Format(SessionFurySpriteName, classType.ToString().ToUpper(), furyIdx.ToString("00"));
            return AssetBundleManager.LoadAssetSync<Sprite>(asset, characterName);;
        }

        /// <summary>
        /// Return the asset bundle according to the given character class
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        private static EAssetBundle GetBundleIdForCharacter(CharacterClassType classType)
        {
            // None maps to the shared characters bundle and both peon classes share the peon
            // bundle; any other unlisted value throws.
            switch (classType)
            {
                case CharacterClassType.None:
                    return EAssetBundle.characters;

                case CharacterClassType.Ninja:
                    return EAssetBundle.ninja;
                case CharacterClassType.Hunter:
                    return EAssetBundle.hunter;
                case CharacterClassType.Knight:
                    return EAssetBundle.knight;
                case CharacterClassType.Wizard:
                    return EAssetBundle.wizard;
                case CharacterClassType.Scientist:
                    return EAssetBundle.scientist;
                case CharacterClassType.PeonMedieval:
                case CharacterClassType.PeonSciFi:
                    return EAssetBundle.peon;
                default:
                    throw new Exception(classType.ToString() + " is not managed in bundles");
            }
        }

        /// <summary>
        /// Return the asset bundle according to the given character class
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        private static EAssetBundle GetBundleIdForCharacterAnimations(CharacterClassType classType)
        {
            // There is no None case, so None throws here. PeonMedieval reuses the Knight
            // animations, while PeonSciFi is the only class mapped to soldieranims.
            switch (classType)
            {
                case CharacterClassType.Ninja:
                    return EAssetBundle.ninjaanims;
                case CharacterClassType.Hunter:
                    return EAssetBundle.hunteranims;
                case CharacterClassType.Knight:
                    return EAssetBundle.knightanims;
                case CharacterClassType.Wizard:
                    return EAssetBundle.wizardanims;
                case CharacterClassType.Scientist:
                    return EAssetBundle.scientistanims;
                case CharacterClassType.PeonMedieval:
                    return EAssetBundle.knightanims;
                case CharacterClassType.PeonSciFi:
                    return EAssetBundle.soldieranims;
                default:
                    throw new Exception(classType.ToString() + " is not managed in bundles");
            }
        }

        /// <summary>
        /// Convert a character class to prefab name
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        private static string GetCharacterPrefabName(CharacterClassType classType)
        {
            // Peon names use an underscore and differ from the enum names (Peon_Scifi for
            // PeonSciFi); None and any other unlisted value throw.
            switch (classType)
            {
                case CharacterClassType.Ninja:
                    return "Ninja";
                case CharacterClassType.Hunter:
                    return "Hunter";
                case CharacterClassType.Knight:
                    return "Knight";
                case CharacterClassType.Wizard:
                    return "Wizard";
                case CharacterClassType.Scientist:
                    return "Scientist";
                case CharacterClassType.PeonMedieval:
                    return "Peon_Medieval";
                case CharacterClassType.PeonSciFi:
                    return "Peon_Scifi";
                default:
                    throw new Exception(classType.ToString() + " is not managed in bundles");
            }
        }

        /// <summary>
        /// Return the stat fx prefab name
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        private static string GetCharacterStatsFxPrefabName(ERabbidStatFx stat)
        {
            // The enum name is inserted as is, e.g. Armor gives FX_Character_Armor.
            return string.Format(StatFxPrefabNameBase, stat.ToString()); ;
        }

        /// <summary>
        /// Return the loaded prefab of the weapon of the character of the given class
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public static GameObject LoadWeaponPrefab(CharacterClassType classType, int cardIdx)
        {
            // The weapon prefab lives in the class's character bundle, and a peon class resolves
            // to the peon bundle.
            EAssetBundle assetBundle = GetBundleIdForCharacter(classType);
            string characterWeaponName = GetWeaponPrefabName(cardIdx);
            return AssetBundleManager.LoadAssetSync<GameObject>(assetBundle, characterWeaponName);
        }

        /// <summary>
        /// Convert a card idx to prefab name
        /// </summary>
        /// <param name="cardIdx"></param>
        /// <returns></returns>
        private static string GetWeaponPrefabName(int cardIdx)
        {
            // The index is not padded, so card 7 gives Weapon_7, unlike the two-digit fury
            // sprites.
            return string.Format(WeaponPrefabNameBase, cardIdx.ToString());
        }

        /// <summary>
        /// Load resource for the given arena (bundle for prefab, bundle for sounds, ...)
        /// </summary>
        /// <param name="arena"></param>
        /// <returns></returns>
        public static int LoadArenaAssetBundles(EArena arena, LoadAssetBundleDlg callback)
        {
            // Both arena bundles use the manual load path, which is why ReleaseArenaBundles
            // releases the same two.
            AssetBundleManager.LoadManualAssetBundle(EAssetBundle.arena, callback);
            AssetBundleManager.LoadManualAssetBundle(GetBundleIdForArena(arena), callback);
            // Matches the two requests above; GetBundleIdForArena throws for an unlisted arena
            // after the shared arena request has already been issued.
            return 2;
        }

        /// <summary>
        /// Allow for unload of the given arena bundles.
        /// </summary>
        /// <param name="arena"></param>
        public static void ReleaseArenaBundles(EArena arena)
        {
            AssetBundleManager.ReleaseBundle(EAssetBundle.arena);
            // Releases the same pair requested by LoadArenaAssetBundles, shared bundle first.
            AssetBundleManager.ReleaseBundle(GetBundleIdForArena(arena));
        }

        /// <summary>
        /// Unload assets of the given arena
        /// </summary>
        /// <param name="arena"></param>
        public static void UnloadArenaAssetBundles(EArena arena)
        {
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.arena);
            // Unlike release, this drops both the shared arena bundle and the arena's own bundle
            // directly.
            AssetBundleManager.UnloadAssetBundle(GetBundleIdForArena(arena));
        }

        /// <summary>
        /// Return the loaded prefab of the given arena
        /// </summary>
        /// <param name="arena"></param>
        /// <returns></returns>
        public static GameObject LoadArenaPrefab(EArena arena)
        {
            EAssetBundle assetBundle = GetBundleIdForArena(arena);
            // The asset name is the enum name, so Jungle loads asset Jungle from the jungle
            // bundle, and ActiveCount loads asset ActiveCount from the colosseum bundle.
            return AssetBundleManager.LoadAssetSync<GameObject>(assetBundle, arena.ToString());
        }

        /// <summary>
        /// Return the trap box prefab
        /// </summary>
        /// <returns></returns>
        public static GraphicTrap LoadTrapBoxPrefab()
        {
            // The trap box comes from the shared arena bundle, so it is the same prefab in every
            // arena.
            return AssetBundleManager.LoadAssetSync<GraphicTrap>(EAssetBundle.arena, TrapPrefabName);
        }

        /// <summary>
        /// Return the asset bundle according to the given arena
        /// </summary>
        /// <param name="arena"></param>
        /// <returns></returns>
        private static EAssetBundle GetBundleIdForArena(EArena arena)
        {
            // ActiveCount is the only value that reaches colosseum; any arena not listed throws.
            switch (arena)
            {
                case EArena.Statue:
                    return EAssetBundle.statue;
                case EArena.Jungle:
                    return EAssetBundle.jungle;
                case EArena.Legacy:
                    return EAssetBundle.legacy;
                case EArena.ActiveCount: // EArena.ActiveCount is colosseum
                    return EAssetBundle.colosseum;
                default:
                    throw new Exception(arena.ToString() + " is not managed in bundles");
            }
        }

        /// <summary>
        /// Load specific here pack locket for the given class type (asynch)
        /// </summary>
        public static void LoadCardLocketsBundle(CharacterClassType characterClassType,
                                                 LoadAssetBundleDlg callback)
        {
            // Uses the callback-based LoadAssetBundle rather than a synchronous load; PeonMedieval
            // and None resolve to cardsgeneric.
            EAssetBundle assetBundle = GetSpecificCardAssetBundle(characterClassType);
            AssetBundleManager.LoadAssetBundle(assetBundle, callback);
        }

        /// <summary>
        /// Unload specific hero pack locket
        /// </summary>
        /// <param name="characterClassType"></param>
        public static void UnloadCardLocketsBundle(CharacterClassType characterClassType)
        {
            EAssetBundle assetBundle = GetSpecificCardAssetBundle(characterClassType);
            // For a class that maps to cardsgeneric this unloads the shared generic card bundle,
            // not a class-specific one.
            AssetBundleManager.UnloadAssetBundle(assetBundle);
        }

        /// <summary>
        /// Return whether the locket bundle for the given hero is loaded
        /// </summary>
        /// <param name="characterClassType"></param>
        /// <returns></returns>
        public static bool IsCardLocketsBundleLoaded(CharacterClassType characterClassType)
        {
            EAssetBundle assetBundle = GetSpecificCardAssetBundle(characterClassType);
            // Answers for the bundle the class maps to, so PeonSciFi reports the state of
            // cardsknight.
            return AssetBundleManager.IsAssetBundleLoaded(assetBundle);
        }

        /// <summary>
        /// Return the loaded texture of the layout of the card of the given type
        /// </summary>
        /// <param name="cardType"></param>
        /// <param name="isFoil"></param>
        /// <returns></returns>
        public static Texture2D LoadCardTextureLayout(CardType cardType, bool isFoil)
        {
            string layoutName = GetCardTextureLayoutName(cardType, isFoil);
            // Layout textures come from the shared cards bundle, not from the class-specific card
            // bundles.
            return AssetBundleManager.LoadAssetSync<Texture2D>(EAssetBundle.cards, layoutName);
        }

        /// <summary>
        /// Return the loaded material of the layout of the card of the given type
        /// </summary>
        /// <param name="cardType"></param>
        /// <returns></returns>
        public static Material LoadCardLayoutMaterial(CardType cardType, bool isFoil)
        {
            // Both variants resolve in the cards bundle through LoadCardMaterial.
            return LoadCardMaterial(GetCardLayoutMaterialName(cardType, isFoil));
        }

        public static Material LoadCard2DLayoutFoilMaterial(CardType cardType)
        {
            // Colorless gives Card2D_Layout_Special_Foil because GetCardTypeName maps it to
            // Special.
            return LoadCardMaterial(GetCard2DLayoutFoilMaterialName(cardType));
        }

        /// <summary>
        /// Return the loaded locket material of the given card type
        /// </summary>
        /// <param name="cardType"></param>
        /// <returns></returns>
        public static Material LoadCardLocketMaterial(CardType cardType)
        {
            // Weapon gives Card_Locket_Weapon; Colorless and Any both give Card_Locket_Special.
            return LoadCardMaterial(GetCardLocketMaterialName(cardType));
        }

        /// <summary>
        /// Load card material 
        /// </summary>
        /// <param name="materialName"></param>
        /// <returns></returns>
        public static Material LoadCardMaterial(string materialName)
        {
            // Public, so a fixed name such as Card2DLayoutBaseMatName can be looked up directly;
            // every card material is taken from the cards bundle.
            return AssetBundleManager.LoadAssetSync<Material>(EAssetBundle.cards, materialName);
        }

        /// <summary>
        /// Return the loaded texture of the reinforcement of the given card
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="characterClassType"></param>
        /// <returns></returns>
        public static Texture2D LoadCardLocketTexture(int cardId, CharacterClassType characterClassType)
        {
            // Card 12 for Ninja loads 12_Locket from cardsninja; PeonSciFi reads from cardsknight
            // and PeonMedieval from cardsgeneric.
            EAssetBundle assetBundle = GetSpecificCardAssetBundle(characterClassType);
            string cardLocketTextureName = GetCardLocketTextureName(cardId);
            return AssetBundleManager.LoadAssetSync<Texture2D>(assetBundle, cardLocketTextureName);
        }

        /// <summary>
        /// Return the loaded mini sprite of the given card
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="characterClassType"></param>
        /// <returns></returns>
        public static Sprite LoadCardMiniSprite(int cardId, CharacterClassType characterClassType)
        {
            EAssetBundle assetBundle = GetSpecificCardAssetBundle(characterClassType);
            string cardMiniTextureName = GetCardMiniTextureName(cardId);
            // Same bundle choice as LoadCardLocketTexture, with the name built as {id}_Mini.
            return AssetBundleManager.LoadAssetSync<Sprite>(assetBundle, cardMiniTextureName);
        }

        /// <summary>
        /// Return the loaded mini sprite of the trap card
        /// </summary>
        /// <returns></returns>
        public static Sprite LoadCardMiniTrapSprite()
        {
            // One shared sprite for every trap card, taken from cardsgeneric and independent of
            // class or id.
            return AssetBundleManager.LoadAssetSync<Sprite>(EAssetBundle.cardsgeneric, CardMiniTrapTextureName);
        }

        /// <summary>
        /// Load instance of 3D cards prefab
        /// </summary>
        /// <returns></returns>
        public static GraphicCard3d LoadGraphicCard3DPrefab()
        {
            // The 3D and 2D card templates both come from the shared cards bundle.
            return AssetBundleManager.LoadAssetSync<GraphicCard3d>(EAssetBundle.cards, Card3DPrefabName);
        }

        /// <summary>
        /// Load instance of 2D cards prefab
        /// </summary>
        /// <returns></returns>
        public static GraphicCard2d LoadGraphicCard2DPrefab()
        {
            return AssetBundleManager.LoadAssetSync<GraphicCard2d>(EAssetBundle.cards, Card2DPrefabName);
        }

        /// <summary>
        /// Return the card layout name corresponding to the given type
        /// </summary>
        /// <param name="cardType"></param>
        /// <returns></returns>
        private static string GetCardTextureLayoutName(CardType cardType, bool isFoil)
        {
            // {0} = cardType
            string assetName = isFoil ? CardTextureLayoutFoilName : CardTextureLayoutName;
            return string.Format(assetName, GetCardTypeName(cardType));
        }

        private static string GetCardLayoutMaterialName(CardType cardType, bool isFoil)
        {
            string cardTypeName = GetCardTypeName(cardType);
            string materialName = isFoil ? CardLayoutFoilName : CardLayoutName;
            // Layout materials use the same type name as textures, so Colorless and Any share
            // Card_Layout_Special.
            return string.Format(materialName, cardTypeName); // {0} = cardType
        }

        private static string GetCard2DLayoutFoilMaterialName(CardType cardType)
        {
            // Only a foil variant exists for 2D layouts; the non-foil 2D materials use the fixed
            // base and locked names.
            return string.Format(Card2DLayoutFoilName, GetCardTypeName(cardType));
        }

        /// <summary>
        /// Return the card locket material name corresponding to the given type
        /// </summary>
        /// <param name="cardType"></param>
        /// <returns></returns>
        private static string GetCardLocketMaterialName(CardType cardType)
        {
            string cardTypeName = GetCardTypeName(cardType);
            return string.Format(CardLocketName, cardTypeName); // {0} = cardType
        }

        /// <summary>
        /// Return the card type name used in asset names
        /// </summary>
        /// <param name="cardType"></param>
        /// <returns></returns>
        private static string GetCardTypeName(CardType cardType)
        {
            // Colorless and Any collapse to Special so both resolve the same layout assets; every
            // other type uses its enum name verbatim.
            switch (cardType) {
            case CardType.Colorless:
            case CardType.Any:
                return "Special";
            default:
                return cardType.ToString();
            }
        }

        /// <summary>
        /// Return the specific card bundle id
        /// </summary>
        /// <param name="characterClassType"></param>
        /// <returns></returns>
        public static EAssetBundle GetSpecificCardAssetBundle(CharacterClassType characterClassType)
        {
            // Unlike the other class switches this never throws: PeonMedieval, None and any
            // unlisted class fall back to cardsgeneric.
            switch (characterClassType)
            {
                case CharacterClassType.Ninja:
                    return EAssetBundle.cardsninja;
                case CharacterClassType.Hunter:
                    return EAssetBundle.cardshunter;
                case CharacterClassType.Knight:
                    return EAssetBundle.cardsknight;
                case CharacterClassType.Wizard:
                    return EAssetBundle.cardswizard;
                case CharacterClassType.Scientist:
                    return EAssetBundle.cardsscientist;
                // SciFi peon uses the Knight cards.
                case CharacterClassType.PeonSciFi:
                   return EAssetBundle.cardsknight;
                default:
                    return EAssetBundle.cardsgeneric;
            }
        }

        /// <summary>
        /// Return the card locket texture name from the given card id.
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public static string GetCardLocketTextureName(int cardId)
        {
            // No padding is applied, so card 5 gives 5_Locket.
            return string.Format(CardLocketTextureName, cardId.ToString());
        }

        /// <summary>
        /// Return the card mini texture name from the given card id.
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public static string GetCardMiniTextureName(int cardId)
        {
            return string.Format(CardMiniTextureName, cardId.ToString());
        }

        public static FX_Status LoadStatusFxPrefab(CharacterStatus status)
        {
            // Only Confused, Moonsicked and Poisoned have prefabs; any other status throws in
            // GetStatusPrefabName before loading.
            return AssetBundleManager.LoadAssetSync<FX_Status>(EAssetBundle.fx, GetStatusPrefabName(status));
        }

        public static Projectile LoadProjectileFxPrefab(VisualDamageType damageType)
        {
            // The prefab name is FX_Projectile_ followed by the damage type's enum name.
            return AssetBundleManager.LoadAssetSync<Projectile>(EAssetBundle.fx, GetProjectilePrefabName(damageType));
        }

        public static AutonomousFx LoadHitFxPrefab(VisualDamageType damageType, bool attackHigh)
        {
            // attackHigh selects between FX_Hit_{type} and FX_Hit_{type}_Low.
            return AssetBundleManager.LoadAssetSync<AutonomousFx>(EAssetBundle.fx, GetHitFxPrefabName(damageType, attackHigh));
        }

        public static AutonomousFx LoadEmissionFxPrefab(VisualDamageType damageType)
        {
            return AssetBundleManager.LoadAssetSync<AutonomousFx>(EAssetBundle.fx, GetEmissionFxPrefabName(damageType));
        }

        public static AutonomousFx LoadEndTurnExplosionFxPrefab()
        {
            // A fixed prefab name, loaded from the fx bundle like the other combat effects.
            return AssetBundleManager.LoadAssetSync<AutonomousFx>(EAssetBundle.fx, EndTurnExplosionPrefabName);
        }

        public static GameObject LoadStatFxPrefab(ERabbidStatFx rabbidStat)
        {
            // Goes through the switch, so Life gives FX_Heal, while LoadCharacterStatFxPrefab
            // gives FX_Character_Life for the same value.
            string prefabName = GetStatFxPrefabName(rabbidStat);
            return LoadFxPrefab(prefabName);
        }

        public static Trail LoadPlayerDiscardTrailPrefab(CardType cardType)
        {
            // Weapon gives Trail_P1_Discard_W; any type other than Weapon, Stance or Item gives
            // the R variant.
            return AssetBundleManager.LoadAssetSync<Trail>(EAssetBundle.fx, GetPlayerDiscardTrailPrefabName(cardType));
        }

        public static GameObject LoadTrapFxPrefab(bool local)
        {
            // local true picks the player's trap effect, false the opponent's.
            string prefabName = local ? TilePlayerTrapFxPrefabName : TileOpponentTrapFxPrefabName;
            return LoadFxPrefab(prefabName);
        }

        public static AutonomousFx LoadTrapRemovalFxPrefab(bool explode)
        {
            // explode true picks the explosion effect, false the vanish effect.
            string prefabName = explode ? TrapExplosionFxPrefabName : TrapVanishedFxPrefabName;
            return AssetBundleManager.LoadAssetSync<AutonomousFx>(EAssetBundle.fx, prefabName);
        }

        public static GameObject LoadFxPrefab(string prefabName)
        {
            // Generic fx-bundle lookup used with the computed stat and trap names above.
            return AssetBundleManager.LoadAssetSync<GameObject>(EAssetBundle.fx, prefabName);
        }

        public static AutonomousFx LoadHitToyFxPrefab()
        {
            // Taken from fxcommon rather than fx, so it does not depend on the fx bundle.
            return AssetBundleManager.LoadAssetSync<AutonomousFx>(EAssetBundle.fxcommon, HitToyFxPrefabName);
        }

        public static GameObject LoadMenuGoldFxPrefab(string goldId)
        {
            // goldId is inserted without checks, so Gold gives FX_Menu_Gold, looked up in
            // fxcommon.
            string prefabName = string.Format(MenuGoldFxPrefabNameBase, goldId);
            return LoadCommonFxPrefab(prefabName);
        }

        public static GameObject LoadCommonFxPrefab(string prefabName)
        {
            // Every common effect is loaded from fxcommon as a plain GameObject.
            return AssetBundleManager.LoadAssetSync<GameObject>(EAssetBundle.fxcommon, prefabName);
        }

        private static string GetStatusPrefabName(CharacterStatus status)
        {
            // Prefab names are spelled out rather than derived from the enum (Moonsicked gives
            // FX_MoonSick); unlisted statuses throw.
            switch (status)
            {
                case CharacterStatus.Confused:
                    return "FX_Confused";
                case CharacterStatus.Moonsicked:
                    return "FX_MoonSick";
                case CharacterStatus.Poisoned:
                    return "FX_Poisoned";
                default:
                    throw new Exception(status.ToString() + " is not managed in fx bundle");
            }
        }

        private static string GetStatFxPrefabName(ERabbidStatFx rabbidStat)
        {
            // Life, Armor and Move map to the heal, gain-armor and gain-move prefabs; any other
            // stat throws.
            switch (rabbidStat)
            {
                case ERabbidStatFx.Life:
                    return CharacterHealedFxPrefabName;
                case ERabbidStatFx.Armor:
                    return CharacterGainArmorFxPrefabName;
                case ERabbidStatFx.Move:
                    return CharacterGainMoveFxPrefabName;
                default:
                    throw new Exception(rabbidStat.ToString() + " is not managed in fx bundle");
            }
        }

        private static string GetProjectilePrefabName(VisualDamageType damageType)
        {
            // The damage type's enum name is inserted verbatim.
            return string.Format(ProjectileFxPrefabNameBase, damageType.ToString());
        }

        private static string GetHitFxPrefabName(VisualDamageType damageType, bool attackHigh)
        {
            // High attacks use the plain name, low attacks the _Low suffix.
            string nameBase = attackHigh ? HitFxPrefabNameBase : HitLowFxPrefabNameBase;
            return string.Format(nameBase, damageType.ToString());
        }

        private static string GetEmissionFxPrefabName(VisualDamageType damageType)
        {
            return string.Format(EmissionFxPrefabNameBase, damageType.ToString());
        }

        private static string GetPlayerDiscardTrailPrefabName(CardType cardType)
        {
            string typeLetter;
            // Three types have their own letter; every other card type shares R.
            switch (cardType)
            {
                case CardType.Weapon:
                    typeLetter = "W";
                    break;
                case CardType.Stance:
                    typeLetter = "S";
                    break;
                case CardType.Item:
                    typeLetter = "I";
                    break;
                default:
                    typeLetter = "R";
                    break;
            }
            return string.Format(PlayerDiscardTrailPrefabNameBase, typeLetter);
        }

        public static T LoadMenuPrefab<T>(EMenuPrefab menuPrefab)
            where T : MonoBehaviour
        {
            // The enum name is the asset name, so each EMenuPrefab value needs a matching prefab
            // in menuprefabs; T is constrained to MonoBehaviour.
            return AssetBundleManager.LoadAssetSync<T>(EAssetBundle.menuprefabs, menuPrefab.ToString());
        }

        public static Sprite LoadClassChoiceSprite(CharacterClassType characterClassType, bool alt)
        {
            string spriteName = GetClassChoiceSpriteName(characterClassType, alt);
            // Choice sprites come from menucharacters; alt selects the _Alt variant.
            return AssetBundleManager.LoadAssetSync<Sprite>(EAssetBundle.menucharacters, spriteName);
        }

        public static Sprite LoadClassVersusSprite(CharacterClassType characterClassType, bool alt)
        {
            string spriteName = GetClassVersusSpriteName(characterClassType, alt);
            // Same bundle and alt rule as LoadClassChoiceSprite, with the Class_VS_ names.
            return AssetBundleManager.LoadAssetSync<Sprite>(EAssetBundle.menucharacters, spriteName);
        }

        private static string GetClassChoiceSpriteName(CharacterClassType characterClassType, bool alt)
        {
            string spriteNameBase = alt ? ClassChoiceAltSpriteName : ClassChoiceSpriteName;
            // Knight with alt gives Class_Choice_Knight_Alt, using the enum name with its casing.
            return string.Format(spriteNameBase, characterClassType.ToString());
        }

        private static string GetClassVersusSpriteName(CharacterClassType characterClassType, bool alt)
        {
            string spriteNameBase = alt ? ClassVersusAltSpriteName : ClassVersusSpriteName;
            // Knight without alt gives Class_VS_Knight.
            return string.Format(spriteNameBase, characterClassType.ToString());
        }

        public static Sprite LoadClassFurySprite(CharacterClassType characterClassType, int furyIndex)
        {
            // Sprite name in this bundle as follow : Class_Fury_[CLASS]_[furyIndex + 1, two digits]
            string characterName = string.Format(ClassFurySpriteName, characterClassType.ToString(), (furyIndex+1).ToString("00"));
            // Ninja with 0 gives Class_Fury_Ninja_01, taken from characterscommon rather than the
            // class bundle used for session fury sprites.
            return AssetBundleManager.LoadAssetSync<Sprite>(EAssetBundle.characterscommon, characterName);
        }
        public static RarityIconsSpriteSheet LoadCardRarityIconsSpriteSheet()
        {
            // The rarity sprite sheet lives in the shared cards bundle next to the card templates.
            return AssetBundleManager.LoadAssetSync<RarityIconsSpriteSheet>(EAssetBundle.cards, CardRarityIconsSpriteSheetName);
        }

        public static CurrencyIconsSpriteSheet LoadCurrencyItemIcons()
        {
            // The currency icon sheet is read from menuspritesheets.
            return AssetBundleManager.LoadAssetSync<CurrencyIconsSpriteSheet>(EAssetBundle.menuspritesheets, CurrencyItemIconPrefabName);
        }

        public static RankIconsSpriteSheet LoadRankIconsSpriteSheet()
        {
            // Rank and reward icon sheets both come from the player bundle.
            return AssetBundleManager.LoadAssetSync<RankIconsSpriteSheet>(EAssetBundle.player, RankIconsSpriteSheetName);
        }

        public static RewardIconsSpriteSheet LoadRewardIconsSpriteSheet()
        {
            // Same bundle as the rank icons, with a different fixed asset name.
            return AssetBundleManager.LoadAssetSync<RewardIconsSpriteSheet>(EAssetBundle.player, RewardIconsSpriteSheetName);
        }

        public static LoadingScreen LoadLoadingScreenPrefab()
        {
            // The loading screen comes from its own loading bundle, separate from the menu
            // bundles.
            return AssetBundleManager.LoadAssetSync<LoadingScreen>(EAssetBundle.loading, LoadingScreenPrefabName);
        }

        public static AnimatedIntroduction LoadAnimatedStoryboardPrefab()
        {
            // The storyboard prefab named AnimatedIntroduction is loaded from the introduction
            // bundle.
            return AssetBundleManager.LoadAssetSync<AnimatedIntroduction>(EAssetBundle.introduction, StoryboardPrefabName);
        }
    }
}
