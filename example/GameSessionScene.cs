// The match scene ("GameSession") as Unity builds it from the scene file: the UIManager with the arena (its camera,
// the scene's main camera, its roots, panels and nine board tiles) and the cards (their camera, light and piles) as
// blank parts, and the FxManager. The MatchInfoHolder is the menu's (its versus panel leaves it for the match); the
// game loads the rest (HUD, arena, characters, the tutorial's UI).
using System.Collections.Generic;
using Assets.Scripts.Mono;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;
using TMPro;
using UnityEngine;

namespace Boot
{
    public static class GameSessionScene
    {
        public const string Name = "GameSession";

        public static void Build()
        {
            GameObject root = new GameObject("Session");
            root.SetActive(false);
            SessionArena arena = Part<SessionArena>(root, "Arena");
            List<GroundTile> tiles = new List<GroundTile>();
            for (int i = 0; i < 9; i++)
            {
                GameObject tile = Part<Transform>(arena.gameObject, "Tile" + i).gameObject;
                tile.AddComponent<BoxCollider>();
                tile.AddComponent<MeshRenderer>();
                tile.AddComponent<Animation>();
                GroundTile groundTile = tile.AddComponent<GroundTile>();
                groundTile.Target = Part<Transform>(tile, "Target").gameObject;
                tiles.Add(groundTile);
            }
            BootScene.SetField(arena, "_boardTiles", tiles);
            BootScene.SetField(arena, "_arenaEnvironmentRoot", Part<Transform>(arena.gameObject, "Environment"));
            Camera camera = Part<Camera>(arena.gameObject, "Camera");
            camera.gameObject.tag = "MainCamera";
            BootScene.SetField(arena, "_camera", camera);
            BootScene.SetField(arena, "_playerRoot", Part<Transform>(arena.gameObject, "PlayerRoot"));
            BootScene.SetField(arena, "_opponentRoot", Part<Transform>(arena.gameObject, "OpponentRoot"));
            BootScene.SetField(arena, "_fightPanel", Part<Animation>(arena.gameObject, "FightPanel").gameObject);
            Animation turnPanel = Part<Animation>(arena.gameObject, "PlayerTurnPanel");
            Part<TextMeshProUGUI>(turnPanel.gameObject, "Text");
            BootScene.SetField(arena, "_playerTurnPanel", turnPanel.gameObject);
            SessionCards cards = Part<SessionCards>(root, "Cards");
            BootScene.SetField(cards, "_graphicHand", Part<GraphicHandPile>(cards.gameObject, "Hand"));
            BootScene.SetField(cards, "_graphicMulligan", CoverFlow<GraphicMulliganPile>(cards.gameObject, "Mulligan"));
            BootScene.SetField(cards, "_graphicWound", CoverFlow<GraphicWoundPile>(cards.gameObject, "Wound"));
            BootScene.SetField(cards, "_camera", Part<Camera>(cards.gameObject, "Camera"));
            BootScene.SetField(cards, "_zoomedCardLight", Part<Light>(cards.gameObject, "ZoomedCardLight"));
            Part<FxManager>(root, "FxManager");
            UIManager ui = Part<UIManager>(root, "UIManager");
            BootScene.SetField(ui, "_sessionCards", cards);
            BootScene.SetField(ui, "_sessionArena", arena);
            BootScene.SetField(ui, "_attackOverlay", Part<Transform>(root, "AttackOverlay").gameObject);
            root.SetActive(true);
        }

        private static T CoverFlow<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = Part<BoxCollider>(parent, name).gameObject;
            go.AddComponent<TouchScript.Gestures.PanGesture>();
            go.AddComponent<CoverFlow>();
            return go.AddComponent<T>();
        }

        private static T Part<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
        }
    }
}
