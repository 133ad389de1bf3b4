// The Menu scene as Unity builds it from the scene file: the MenuUIManager object with its serialized fields (its two
// cameras, and the prefabs of the pressing and moving hands: blank, with the parts the hands read). The menu loads its
// bundles and builds its screens itself (LoadManualAssetBundle, AssetBundleManager, Resources).
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Boot
{
    public static class MenuScene
    {
        public const string Name = "Menu";

        public static void Build()
        {
            GameObject menuObject = new GameObject("MenuUIManager");
            menuObject.SetActive(false);
            MenuUIManager menu = menuObject.AddComponent<MenuUIManager>();
            BootScene.SetField(menu, "_cameraUi", new GameObject("CameraUI").AddComponent<Camera>());
            BootScene.SetField(menu, "_camera3d", new GameObject("Camera3D").AddComponent<Camera>());
            PressingHand pressingHand = HandPrefab<PressingHand>("PressingHand");
            BootScene.SetField(pressingHand, "_switchSpriteTime", 0.5f);
            BootScene.SetField(menu, "_pressingHandPrefab", pressingHand);
            MovingHand movingHand = HandPrefab<MovingHand>("MovingHand");
            GameObject indication = new GameObject("IndicationText");
            indication.transform.SetParent(movingHand.transform, false);
            BootScene.SetField(movingHand, "_indicationText", indication.AddComponent<TextMeshProUGUI>());
            BootScene.SetField(movingHand, "_speed", 1000f);
            BootScene.SetField(movingHand, "_fadingDuration", 0.3f);
            BootScene.SetField(menu, "_movingHandPrefab", movingHand);
            menuObject.SetActive(true);
        }

        private static T HandPrefab<T>(string name) where T : HandBase
        {
            GameObject prefab = EngineLoop.CreateAsset(name);
            T hand = prefab.AddComponent<T>();
            GameObject image = new GameObject("Hand");
            image.transform.SetParent(prefab.transform, false);
            BootScene.SetField(hand, "_hand", image.AddComponent<Image>());
            Sprite sprite = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            BootScene.SetField(hand, "_pressingSprite", sprite);
            BootScene.SetField(hand, "_overSprite", sprite);
            return hand;
        }
    }
}
