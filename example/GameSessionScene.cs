// The match scene ("GameSession") as Unity builds it from the scene file: the UIManager with the arena (its camera,
// the scene's main camera, its roots, panels and nine board tiles) and the cards (their camera, light, piles and the
// hand's drop zone, the bottom of the screen) as blank parts, and the FxManager; each camera is touched through its
// TouchScript layer. The MatchInfoHolder is the menu's (its versus panel leaves it for the match); the
// game loads the rest (HUD, arena, characters, the tutorial's UI).
using System.Collections.Generic;
using Assets.Scripts.Mono;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;
using TMPro;
using TouchScript.Layers;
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
            camera.gameObject.AddComponent<CameraLayer>();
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
            Camera cardsCamera = Part<Camera>(cards.gameObject, "Camera");
            cardsCamera.gameObject.AddComponent<CameraLayer>();
            BootScene.SetField(cards, "_camera", cardsCamera);
            RectTransform handZone = Part<RectTransform>(cards.gameObject, "HandDropZone");
            handZone.position = new Vector3(Screen.width * 0.5f, 150f, 0f);
            handZone.sizeDelta = new Vector2(Screen.width, 300f);
            BootScene.SetField(cards, "_handCardDropZones", new List<RectTransform> { handZone });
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
