/*
 * Holds inspector-set visual resources grouped into serializable nested classes: minicard
 * backgrounds, rarity textures, trail and shine prefabs, avatar portraits, 4:3 sizing values and
 * ground tile colours. A single instance is created lazily from a prefab in Resources on the first
 * use of Instance. The nested classes map card rarities and character classes to the matching
 * assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.FX;
using Assets.Scripts.Mono.Session;
using UnityEngine;

namespace Assets.Scripts.Mono {
    public class GraphicDataBank : MonoBehaviour {
        /// <summary>
        /// Unity's overloaded null check treats a destroyed instance as null, so the next Instance
        /// access after destruction creates a fresh one.
        /// </summary>
        static GraphicDataBank _instance = null;
        public static GraphicDataBank Instance {
            get {
                CreateInstance();
                return _instance;
            }
        }
        /// <summary>
        /// Does nothing when an instance exists. If the spawned object has no GraphicDataBank
        /// component, _instance stays null and each later access instantiates the prefab again.
        /// </summary>
        public static void CreateInstance() {
            if (_instance == null) {
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GraphicdataBank"));
                if (go != null) {
                    _instance = go.GetComponent<GraphicDataBank>();
                }
            }
        }

        [Serializable]
        public class MinicardBackgroundClass {
            public Sprite SpecialMinicardBackground;
            public Sprite WeaponMinicardBackground;
            public Sprite StanceMinicardBackground;
            public Sprite ItemMinicardBackground;
        }

        [Serializable]
        public class RarityIconsTexturesClass {
            public Texture FreeRarityFxTexture;
            public Texture CommonRarityFxTexture;
            public Texture RareRarityFxTexture;
            public Texture SuperRareRarityFxTexture;
            public Texture LegendaryRarityFxTexture;

            /// <summary>
            /// Each of the five listed rarities has its own texture; any other value returns null.
            /// </summary>
            public Texture GetRarityFxTexture(CardRarity rarity) {
                switch (rarity) {
                    case CardRarity.Free:
                        return FreeRarityFxTexture;
                    case CardRarity.Common:
                        return CommonRarityFxTexture;
                    case CardRarity.Rare:
                        return RareRarityFxTexture;
                    case CardRarity.SuperRare:
                        return SuperRareRarityFxTexture;
                    case CardRarity.Legendary:
                        return LegendaryRarityFxTexture;
                    default:
                        return null;
                }
            }
        }

        [Serializable]
        public class TrailGameObjectsClass {
            [SerializeField]
            public Trail PlayerDrawTail;
            public Trail PlayerDiscardTrail;
            public Trail PlayerBackToDrawTrail;
            public Trail PlayerWoundPileTail;
            public Trail OpponentDrawTail;
            public Trail PlayerHealTrail;
            /// <summary>
            /// Starts as an empty list, not null, before any trails are assigned.
            /// </summary>
            public List<Trail> MulliganTrails = new List<Trail>();
            public Trail OpponentTrapRevealWeaponTrail;
            public Trail OpponentTrapRevealStanceTrail;
            public Trail OpponentTrapRevealItemTrail;
            public Trail PlayerWeaponCycledTrail;
            public Trail PlayerStanceCycledTrail;
            public Trail PlayerItemCycledTrail;
            public Trail OpponentWeaponCycledTrail;
            public Trail OpponentStanceCycledTrail;
            public Trail OpponentItemCycledTrail;
            public Trail PlayerHandCardCycledTrail;
        }


        [Serializable]
        public class ShineFxClass {
            public FX_FadeColorScale LifeBarShinePrefab;
            public FX_FadeColorScale WoundPileShinePrefab;
            public FX_FadeColorScale SlotShinePrefab;
            public FX_FadeColorScale SlotManaShinePrefab;
        }

        [Serializable]
        public class CharacterAvatarPortraitClass {
            public List<Sprite> AvatarsPortraitSprites = new List<Sprite>();
            public List<Sprite> AlternateAvatarsPortraitSprites = new List<Sprite>();
            public List<Sprite> DeckBuilderAvatarsPortraitSprites = new List<Sprite>();

            /// <summary>
            /// The three lookups differ only in which sprite list they search, and all of them
            /// match on the name of the enum value.
            /// </summary>
            public Sprite FindAvatarPortrait(CharacterClassType classType) {
                return FindAvatarPortrait(AvatarsPortraitSprites, classType.ToString());
            }

            public Sprite FindAlternateAvatarPortrait(CharacterClassType classType) {
                return FindAvatarPortrait(AlternateAvatarsPortraitSprites, classType.ToString());
            }

            public Sprite FindDeckBuilderAvatarPortrait(CharacterClassType classType) {
                return FindAvatarPortrait(DeckBuilderAvatarsPortraitSprites, classType.ToString());
            }

            /// <summary>
            /// Uses a case-insensitive substring match, and the first hit in list order wins: a
            /// value named Abc matches a sprite called Portrait_ABC_01. No match, or an empty list,
            /// yields null. A sprite whose name contains another type's name can also match that
            /// type.
            /// </summary>
            private static Sprite FindAvatarPortrait(IEnumerable<Sprite> sprites, string classType) {
                return sprites.FirstOrDefault(sprite => sprite.name.ToLower().Contains(classType.ToLower()));
            }
        }

        [Serializable]
        public class ResolutionStuffClass {
            public float CameraSize4_3;
            public float HandFactor4_3;
            public float MulliganCardsFactor4_3;
        }

        [Serializable]
        public class GroundTileColorsClass {
            /// <summary>
            /// These initial colours are defaults; values saved on the serialized asset replace
            /// them.
            /// </summary>
            public Color HighlightColor = Color.green;
            public Color UnlightColor = Color.white;
            public Color CurrentPlayerTileColor = new Color(1f, 0.84313726f, 0.101960786f, 1f);
        }

        /// <summary>
        /// Each group is a serialized field edited on the prefab that CreateInstance loads.
        /// </summary>
        public MinicardBackgroundClass MinicardBackgrounds;
        public RarityIconsTexturesClass RarityIconsTextures;
        [SerializeField]
        public TrailGameObjectsClass TrailGameObjects;
        public ShineFxClass ShineFx;
        public CharacterAvatarPortraitClass CharacterAvatarsPortraits;
        public ResolutionStuffClass ResolutionStuff;
        public GroundTileColorsClass GroundTileColors;
    }
}
