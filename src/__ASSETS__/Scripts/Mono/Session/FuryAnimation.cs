/*
 * Plays a one-shot fury reveal: Awake attaches a common FX prefab under this object and keeps its
 * particle system, and SetClassAndFury fills the character sprite and the localized card name.
 * PlayAnimation shows the object, starts the legacy Animation and the particles, then a coroutine
 * waits for the animation to stop before signalling the graphic event and hiding itself again.
 */
using System.Collections;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Session
{
    public class FuryAnimation : MonoBehaviour
    {
        [SerializeField]
        private Image _characterImage;

        [SerializeField]
        private TextMeshProUGUI _furyName;

        private Animation _animation;
        private ParticleSystem _particleSystem;

        private void Awake()
        {
            _animation = GetComponent<Animation>();
            // If the prefab cannot be loaded, an error is logged and no particle system is
            // attached.
            var fxPrefab = AssetLoadingUtilities.LoadCommonFxPrefab("FX_HUD_FuryVS");
            if (fxPrefab != null)
            {
                var fxParent = Instantiate(fxPrefab);
                fxParent.transform.SetParentAsOrigin(transform);
                _particleSystem = fxParent.GetComponentInChildren<ParticleSystem>();
            }
            else
            {
                Debug.LogError("FuryAnimation - Cannot get the FX prefab from AssetBundles");
            }
        }

        public void InitRect(float width, float height)
        {
            var rect = GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.sizeDelta = new Vector2(width, height);
            }
        }

        public void SetClassAndFury(CharacterClassType characterClassType, int furyCardIdx)
        {
            var charClass = Globals.CharacterClassesDatabase.GetCharacterClass(characterClassType);
            // The sprite loader receives the fury's array index plus one, so array index 0
            // requests sprite 1.
            var furyArrayIndex = charClass.GetArrayIndexForFury(furyCardIdx) + 1;
            var furySprite = AssetLoadingUtilities.LoadCharacterSessionFurySprite(characterClassType, furyArrayIndex);
            // A missing sprite leaves the previously assigned sprite in place; the name is updated
            // either way.
            if (furySprite != null)
            {
                _characterImage.sprite = furySprite;
            }
            SetFury(furyCardIdx);
        }

        private void SetFury(int furyCardIdx)
        {
            _furyName.text = Strings.GetLocalizedCardName(furyCardIdx);
        }

        public void PlayAnimation(GraphicEvent graphicEvent)
        {
            // Activated first because Unity cannot start a coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            _animation.Play();
            _particleSystem.Play();
            StartCoroutine(CoWaitForAnimationEnd(graphicEvent));
        }

        /// <summary>
        /// Polls once per frame; the event is completed before the particles stop and the object is
        /// hidden.
        /// </summary>
        private IEnumerator CoWaitForAnimationEnd(GraphicEvent graphicEvent)
        {
            while (_animation.isPlaying)
            {
                yield return null;
            }

            graphicEvent.OnEventDone();

            _particleSystem.Stop();
            gameObject.SetActive(false);
        }
    }
}
