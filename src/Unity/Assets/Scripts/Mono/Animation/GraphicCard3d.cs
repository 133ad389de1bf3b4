/*
 * Drives one 3D card in the game scene: it fills the name, description, rarity icon and materials
 * from card data, forwards taps to InputEventsHandler, and runs iTween rotations and scaling for
 * reveals and zooms. Each effect method first calls an initializer that spawns fresh shine and
 * particle instances and stores them in shared fields. It then plays them and starts a coroutine
 * that waits for them to finish, destroys them and calls OnEventDone on the GraphicEvent. iTween
 * completion callbacks are passed by method name, so they reach OnGraphicCardEventDone or
 * SmoothZoomEnded through a message rather than a direct call.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using TouchScript.Gestures;
using TMPro;

using Assets.Scripts.DataHolders;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.FX;

namespace Assets.Scripts.Mono.Common
{
    public class GraphicCard3d : GraphicCard
    {
        /// <summary>
        /// Which pile currently holds the card; GraphicPile.AddCard sets it from the pile and
        /// RemoveCard puts it back to None.
        /// </summary>
        public enum GraphicCardType
        {
            None,
            Mulligan,
            Hand,
            Wound,
			CardPack
        }

        /// <summary>
        /// Must match the name of a clip on the card's Animation component, or Play finds nothing
        /// to run.
        /// </summary>
        private const string ShakingCardAnimName = "ShakingCardAnim";

        public GameObject Layout = null;
        public GameObject LocketEquipment = null;
        public GameObject MuliganSelectionIcon = null;
        public TextMeshProUGUI CardNameText = null;
        public TextMeshProUGUI DescriptionText = null;
        public UnityEngine.UI.Image RarityIcon = null;
        public Vector3 RuseNameTextPosition = Vector3.zero;

        public FX_FadeColorScale CardPlayShineFxPrefab = null;
        public GameObject CardPlayParticulesPrefab = null;
        public FX_FadeColorScale CardDiscardShineFxPrefab = null;
        public GameObject CardDiscardParticulesPrefab = null;
        public FX_FadeAlphaScale CardDiscardSkull = null;
        public FX_FadeColorScale CardAppearShineFxPrefab = null;
        public GameObject CardAppearParticulesPrefab = null;
        public GameObject CardAppear05ParticulesPrefab = null;

        /// <summary>
        /// RevealBoosterCard sets this to true; nothing in this class sets it back to false.
        /// </summary>
        public bool IsBoosterRevealed = false;

        private GraphicCardType _cardType = GraphicCardType.None;
        private bool _isZoomed = false;
        private bool _isSelectedForMulligan = false;

        /// <summary>
        /// Captured once in Awake so ReInit can put the name text back in place before each new
        /// card is shown.
        /// </summary>
        private Vector3 _cardNameTextInitialPosition;

        /// <summary>
        /// The effect fields below are overwritten by each Initialize*Fxs call and read by the
        /// waiting coroutines, so a second effect started before the first ends takes over these
        /// references.
        /// </summary>
        private FX_FadeColorScale _cardShineFx;
        private GameObject _cardPlayParticules;
        private FX_FadeEmissiv _fadeEmissivComponent;
        private ParticleSystem _particleSystem;
        private FX_FadeAlphaScale _fadeAlphaAnimation = null;
        private FX_Fade _fadeAnimation = null;
        private Animation _animation;

        private TapGesture _tapGesture = null;

        public GraphicCardType GraphCardType
        {
            get { return _cardType; }
            set { _cardType = value; }
        }

        public bool IsMulliganCard { get { return _cardType == GraphicCardType.Mulligan; } }
        public bool IsHandCard { get { return _cardType == GraphicCardType.Hand; } }
        public bool IsWoundCard { get { return _cardType == GraphicCardType.Wound; } }

        public bool isSelectedForMulligan { get { return _isSelectedForMulligan; } }

        public bool IsDragged { get; set; }

        /// <summary>
        /// Needs a TapGesture, an FX_Fade and an Animation on the same object, and CardNameText
        /// assigned, or the lookups below leave null fields that later calls dereference.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _tapGesture = GetComponent<TapGesture>();

            _fadeAnimation = GetComponent<FX_Fade>();
            _fadeAnimation.FindChildren();

            _animation = GetComponent<Animation>();
            _cardNameTextInitialPosition = CardNameText.transform.localPosition;
            _cardType = GraphicCardType.None;
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps exactly one Tapped handler across
        /// repeated enable and disable cycles; the zoom flag also resets on every enable.
        /// </summary>
        private void OnEnable()
        {
            _isZoomed = false;
            _tapGesture.Tapped += TappedHandler;
            DescriptionText.enableCulling = true;
        }

        private void OnDisable()
        {
            _tapGesture.Tapped -= TappedHandler;
        }

        /// <summary>
        /// Effect instances may not be children of the card (the back-to-draw-pile effects are only
        /// positioned), so they are destroyed explicitly. Reading Renderer.material makes a
        /// per-renderer copy in Unity, and that copy is destroyed here because it is not freed with
        /// the object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_cardShineFx != null)
            {
                Destroy(_cardShineFx.gameObject);
            }

            if (_particleSystem != null)
            {
                Destroy(_particleSystem.gameObject);
            }

            if (_fadeAlphaAnimation != null)
            {
                Destroy(_fadeAlphaAnimation.gameObject);
            }

            if (LocketEquipment != null)
            {
                Renderer rend = LocketEquipment.GetComponent<Renderer>();
                if (rend != null && rend.material != null)
                    Destroy(rend.material);
            }

            Layout = null;
            LocketEquipment = null;
            MuliganSelectionIcon = null;
            CardNameText = null;
            DescriptionText = null;
            RarityIcon = null;
            CardPlayShineFxPrefab = null;
            CardPlayParticulesPrefab = null;
            CardDiscardShineFxPrefab = null;
            CardDiscardParticulesPrefab = null;
            CardDiscardSkull = null;
            CardAppearShineFxPrefab = null;
            CardAppearParticulesPrefab = null;
            CardAppear05ParticulesPrefab = null; 
            _cardShineFx = null;
            _cardPlayParticules = null;
            _fadeEmissivComponent = null;
            _particleSystem = null;
            _fadeAlphaAnimation = null;
            _fadeAnimation = null;
            _animation = null;
            _tapGesture = null;
        }

        /// <summary>
        /// ReInit clears the previous card's text first. Unknown cards skip text and textures and
        /// are turned face-down with the rarity icon hidden.
        /// </summary>
        protected override void Initialize(CardHolder cardInfo, bool isFoil)
        {
            base.Initialize(cardInfo, isFoil);
            ReInit();

            if (!cardInfo.IsUnknown)
            {
                CardNameText.text = cardInfo.Name;
                SetDescriptionText();
                SetTextures();
                RarityIcon.gameObject.SetActive(true);
                RarityIcon.sprite = GetRarityIcon();
                ShowCardFront();
                ShowRarityIcon(true);
            }
            else
            {
                ShowCardBack();
                ShowRarityIcon(false);
            }
        }

        /// <summary>
        /// Drops the rarity sprite and the locket texture so the previous card's images are not
        /// held through this object.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            if (RarityIcon != null)
                RarityIcon.sprite = null;

            if (LocketEquipment != null)
            {
                Renderer rend = LocketEquipment.GetComponent<Renderer>();
                if (rend != null && rend.material != null)
                    rend.material.SetTexture("_MainTex", null);
            }
        }

        /// <summary>
        /// Hides the locket; SetTextures turns it back on only for known cards.
        /// </summary>
        private void ReInit()
        {
            CardNameText.text = string.Empty;
            DescriptionText.text = string.Empty;
            CardNameText.transform.localPosition = _cardNameTextInitialPosition;
            LocketEquipment.SetActive(false);
            RarityIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Gives every child Canvas the same order, so the card's UI text draws at the same depth
        /// as the rest of the card relative to other cards.
        /// </summary>
        public void ChangeUiSortingOrders(int sortingOrder)
        {
            Canvas[] canvas = gameObject.GetComponentsInChildren<Canvas>();
            for (var i = 0; i < canvas.Length; i++)
            {
                canvas[i].sortingOrder = sortingOrder;
            }
        }

        /// <summary>
        /// Text turns gray when the card has a burn effect but none remains, for example once its
        /// only burn is spent; with no LogicCard it stays black.
        /// </summary>
        public void SetDescriptionText()
        {
            DescriptionText.text = ComputeCardDescription();
            Color color = Color.black;
            if (LogicCard != null && LogicCard.HasABurnEffect() && !LogicCard.HasARemainingBurnEffect())
            {
                color = Color.gray;
            }
            DescriptionText.color = color;
        }

        /// <summary>
        /// The layout material comes from card type and foil flag and is shared, not copied. The
        /// feedback renderer's material is instanced and only receives the layout texture. The
        /// locket gets a per-card texture by id and class when one loads, written into its own
        /// material instance.
        /// </summary>
        private void SetTextures()
        {
            Material materialLayout = AssetLoadingUtilities.LoadCardLayoutMaterial(CardInfo.Type, IsFoil);
            Material materialLocket = AssetLoadingUtilities.LoadCardLocketMaterial(CardInfo.Type);

            Layout.GetComponent<Renderer>().sharedMaterial = materialLayout;
            _availableLayoutFeedback.GetComponent<Renderer>().material.mainTexture = materialLayout.mainTexture;

            GameObject locket = LocketEquipment;
            locket.GetComponent<Renderer>().sharedMaterial = materialLocket;
            locket.SetActive(true);

            Texture2D locketTexture = AssetLoadingUtilities.LoadCardLocketTexture(CardId, CardInfo.Class);
            if (locketTexture != null)
            {
                locket.GetComponent<Renderer>().material.SetTexture("_MainTex", locketTexture);
            }
        }

        private void TappedHandler(object sender, System.EventArgs e)
        {
            InputEventsHandler.OnCardTapped(this);
        }

        /// <summary>
        /// These flags only record state; they do not change the card's scale or position.
        /// </summary>
        public bool IsZoomed()
        {
            return _isZoomed;
        }

        public void Zoom()
        {
            _isZoomed = true;
        }

        public void Unzoom()
        {
            _isZoomed = false;
        }

        /// <summary>
        /// The object is activated first because a coroutine cannot start on an inactive
        /// GameObject.
        /// </summary>
        public void LaunchSmoothZoom(GraphicEvent graphicEvent)
        {
            gameObject.SetActive(true);
            StartCoroutine(CoSmoothZoom(graphicEvent));
        }

        /// <summary>
        /// Scales to 0.6 on every axis over 0.9 seconds. It waits until iTween has no tween on this
        /// object so the scale does not fight a running rotation. iTween then sends
        /// "SmoothZoomEnded" with the event as its argument.
        /// </summary>
        private IEnumerator CoSmoothZoom(GraphicEvent graphicEvent)
        {
            Hashtable args = new Hashtable();
            args.Add("scale", new Vector3(0.6f, 0.6f, 0.6f));
            args.Add("time", 0.9f);
            args.Add("oncomplete", "SmoothZoomEnded");
            args.Add("oncompleteparams", graphicEvent);

            // Wait if an animation is already playing
            while (iTween.Count(gameObject) > 0)
            {
                yield return null;
            }

            iTween.ScaleTo(gameObject, args);
            yield return null;
        }

        private void SmoothZoomEnded(GraphicEvent graphicEvent)
        {
            AnimationEventsHandler.OnOpponentCardZoomEnded(graphicEvent);
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Called by name from iTween's oncomplete, so renaming it breaks every tween that reports
        /// through it.
        /// </summary>
        private void OnGraphicCardEventDone(GraphicEvent graphicEvent)
        {
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// The card is first turned 180 degrees on Y, then rotated to (0, 0, 0.5) with an elastic
        /// ease. The event completes when the tween ends.
        /// </summary>
        public void LaunchDiscardReveal(GraphicEvent graphicEvent)
        {
            transform.Rotate(Vector3.up, 180);

            Hashtable args = new Hashtable();
            args.Add("rotation", new Vector3(0f, 0f, 0.5f));
            args.Add("time", 1f);
            args.Add("easetype", iTween.EaseType.easeOutElastic);
            args.Add("oncomplete", "OnGraphicCardEventDone");
            args.Add("oncompleteparams", graphicEvent);
            iTween.RotateTo(gameObject, args);
        }

        /// <summary>
        /// iTween's RotateBy treats amount as fractions of a full turn, so 0.5 on Y is a half turn
        /// (180 degrees) over 0.5 seconds.
        /// </summary>
        public void LaunchRotateReveal(GraphicEvent graphicEvent)
        {
            Hashtable args = new Hashtable();
            args.Add("amount", new Vector3(0f, 0.5f, 0f));
            args.Add("time", 0.5f);
            args.Add("easetype", iTween.EaseType.easeOutElastic);
            args.Add("oncomplete", "OnGraphicCardEventDone");
            args.Add("oncompleteparams", graphicEvent);
            iTween.RotateBy(gameObject, args);
        }

        /// <summary>
        /// The appear effects start at once, and the flip to the front begins 0.1 seconds later.
        /// </summary>
        public void LaunchMulliganAppears(GraphicEvent graphicEvent)
        {
            PlayAppearFx();
            StartCoroutine(MulliganAppears(graphicEvent));
        }

        /// <summary>
        /// Uses the Appear05 particle prefab, while the hit-sequence appear uses
        /// CardAppearParticulesPrefab. The emissive fade is a component already on the card, not a
        /// new instance.
        /// </summary>
        private void InitAppearFx()
        {
            _cardShineFx = Instantiate(CardAppearShineFxPrefab);
            if (_cardShineFx != null)
            {
                _cardShineFx.gameObject.SetActive(false);
                _cardShineFx.transform.SetParentAsOrigin(transform);
            }

            _cardPlayParticules = Instantiate(CardAppear05ParticulesPrefab) as GameObject;
            if (_cardPlayParticules != null)
            {
                _cardPlayParticules.transform.SetParentAsOrigin(transform);
                _particleSystem = _cardPlayParticules.GetComponent<ParticleSystem>();
            }

            _fadeEmissivComponent = GetComponent<FX_FadeEmissivAppear>();
        }

        /// <summary>
        /// Cleanup only starts when the object is active, because StartCoroutine needs an active
        /// GameObject.
        /// </summary>
        public void PlayAppearFx()
        {
            InitAppearFx();

            _cardShineFx.gameObject.SetActive(true);
            _cardShineFx.Play();
            _particleSystem.Play();
            _fadeEmissivComponent.Play();
            if (gameObject.activeSelf)
                StartCoroutine(WaitForEndOfAppear());
        }

        /// <summary>
        /// Starts face-down and rotates toward the front over 1.5 seconds. The event is reported
        /// done when the tween completes.
        /// </summary>
        public void PlayRevealRotation(GraphicEvent graphicEvent)
        {
            ShowCardBack();
            Hashtable args = new Hashtable();
            args.Add("rotation", new Vector3(0f, 0f, 0.5f));
            args.Add("time", 1.5f);
            args.Add("easetype", iTween.EaseType.easeOutElastic);
            args.Add("oncomplete", "OnGraphicCardEventDone");
            args.Add("oncompleteparams", graphicEvent);
            iTween.RotateTo(gameObject, args);
        }

        private IEnumerator MulliganAppears(GraphicEvent graphicEvent)
        {
            yield return new WaitForSeconds(0.1f);
            PlayRevealRotation(graphicEvent);
        }

        /// <summary>
        /// No GraphicEvent is involved; the coroutine only waits for the effects and destroys them.
        /// </summary>
        public void LaunchAttackSequenceAppear()
        {
            InitializeHitSequenceAppearFxs();

            _cardShineFx.gameObject.SetActive(true);
            _cardShineFx.Play();
            _particleSystem.Play();
            _fadeEmissivComponent.Play();

            StartCoroutine(SendHitSequenceAppearAnimationEndedEvent());
        }

        /// <summary>
        /// Unlike the other effects, discard also shows the skull fade, and its wait loop checks
        /// that fade too.
        /// </summary>
        public void LaunchDiscardAnimation(GraphicEvent graphicEvent)
        {
            InitializeDiscardFxs();

            _cardShineFx.gameObject.SetActive(true);
            _cardShineFx.Play();
            _particleSystem.Play();
            _fadeEmissivComponent.Play();
            _fadeAlphaAnimation.gameObject.SetActive(true);
            _fadeAlphaAnimation.Play();
            StartCoroutine(WaitForDiscardedAnimationEnd(graphicEvent));

            SoundManager.Instance.PlaySound(GameSound.GameSessionCardDiscarded);
        }

        public void LaunchBackToDrawPileFx(GraphicEvent graphicEvent)
        {
            InitializeBackToDrawPileFxs();

            _cardShineFx.gameObject.SetActive(true);
            _cardShineFx.Play();
            _particleSystem.Play();
            _fadeEmissivComponent.Play();
            StartCoroutine(WaitForEndOfFx(graphicEvent));
        }

        /// <summary>
        /// No completion callback is set, and IsBoosterRevealed is true as soon as the rotation
        /// starts, not when it ends.
        /// </summary>
        public void RevealBoosterCard()
        {
            PlayAppearFx();

            Hashtable args = new Hashtable();
            args.Add("rotation", new Vector3(0f, 0f, 0.5f));
            args.Add("time", 1.5f);
            args.Add("easetype", iTween.EaseType.easeOutElastic);
            iTween.RotateTo(gameObject, args);

            IsBoosterRevealed = true;

            RarityIcon.gameObject.SetActive(true);
        }

        public void ResetFadeEmissivComponent()
        {
            if (_fadeEmissivComponent != null)
            {
                _fadeEmissivComponent.Reset();
            }
        }

        public void PlayShakingCardAnimation()
        {
            _animation.Play(ShakingCardAnimName);
        }

        public void StopAnimation()
        {
            _animation.Stop();
        }

        /// <summary>
        /// Parameters are saved and the fade reset before each run so it starts from the current
        /// look. FadeIn plays the same fade in reverse.
        /// </summary>
        public void FadeIn()
        {
            _fadeAnimation.SaveChildrenParameters();
            _fadeAnimation.Reset();
            _fadeAnimation.ReversePlay();
        }

        public void FadeOut()
        {
            _fadeAnimation.SaveChildrenParameters();
            _fadeAnimation.Reset();
            _fadeAnimation.Play();
        }

        /// <summary>
        /// Disabling the component stops it updating, and Reset restores the saved parameters.
        /// </summary>
        public void StopFade()
        {
            _fadeAnimation.enabled = false;
            _fadeAnimation.Reset();
        }

        public void DeactivateCard()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The icon and the sound both follow the new state: selecting plays the splat, deselecting
        /// plays the deselection sound.
        /// </summary>
        public void ToggleMulliganSelection()
        {
            _isSelectedForMulligan = !_isSelectedForMulligan;
            MuliganSelectionIcon.SetActive(_isSelectedForMulligan);

            if (_isSelectedForMulligan)
            {
                SoundManager.Instance.PlaySound(GameSound.MulliganSplat);
            }
            else
            {
                SoundManager.Instance.PlaySound(GameSound.MulliganDeselection);
            }
        }

        /// <summary>
        /// True once LogicCard is set.
        /// </summary>
        public bool IsInitialized()
        {
            return LogicCard != null;
        }

        /// <summary>
        /// Zero Y rotation shows the front; 180 degrees on Y, as in ShowCardBack, shows the back.
        /// </summary>
        public void ShowCardFront()
        {
            transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }

        public void ShowCardBack()
        {
            transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }

        /// <summary>
        /// Leaves the card hidden at 0.1 scale, smaller than the 0.6 that CoSmoothZoom grows it to.
        /// </summary>
        public void ResetAnimatedCard()
        {
            _fadeEmissivComponent.Reset();
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            gameObject.SetActive(false);
        }

        public void ShowRarityIcon(bool on)
        {
            RarityIcon.gameObject.SetActive(on);
        }

        public void ChangeLayer(int layerId)
        {
            gameObject.SetLayerRecursively(layerId);
        }

        /// <summary>
        /// With no Collider nothing changes. The collider state also decides whether
        /// ActivatePlayableFxs may switch the playable effects on.
        /// </summary>
        public void EnableInteraction(bool on)
        {
            var collider = GetComponent<Collider>();

            if (collider != null)
                collider.enabled = on;
        }

        /// <summary>
        /// A card without a Collider counts as not interactive.
        /// </summary>
        private bool IsInteractive
        {
            get
            {
                var collider = GetComponent<Collider>();

                if (collider != null)
                    return collider.enabled;

                return false;
            }
        }

        /// <summary>
        /// Switching off always reaches the base class; switching on only does so while the
        /// collider is enabled.
        /// </summary>
        protected override void ActivatePlayableFxs(bool on)
        {
            if (IsInteractive || on == false)
                base.ActivatePlayableFxs(on);
        }

        /// <summary>
        /// Shine and emissive fade always play, and particles only when asked. The sound plays
        /// before the effects start.
        /// </summary>
        public void PlayCardPlayedFx(bool playParticles, GraphicEvent graphicEvent)
        {
            InitializePlayFxs();

            _cardShineFx.gameObject.SetActive(true);

            SoundManager.Instance.PlaySound(GameSound.GameSessionCardPlay);

            _cardShineFx.Play();
            _fadeEmissivComponent.Play();
            if (playParticles)
            {
                _particleSystem.Play();
            }
            StartCoroutine(WaitForEndOfFx(graphicEvent));
        }

        private void InitializePlayFxs()
        {
            _cardShineFx = Instantiate(CardPlayShineFxPrefab);
            if (_cardShineFx != null)
            {
                _cardShineFx.gameObject.SetActive(false);
                _cardShineFx.transform.SetParentAsOrigin(transform);
            }

            _cardPlayParticules = Instantiate(CardPlayParticulesPrefab) as GameObject;
            if (_cardPlayParticules != null)
            {
                _cardPlayParticules.transform.SetParentAsOrigin(transform);
                _particleSystem = _cardPlayParticules.GetComponent<ParticleSystem>();
            }

            _fadeEmissivComponent = GetComponent<FX_FadeEmissivPlay>();
        }

        /// <summary>
        /// Also spawns the skull fade, which stays inactive until LaunchDiscardAnimation turns it
        /// on.
        /// </summary>
        private void InitializeDiscardFxs()
        {
            _cardShineFx = Instantiate(CardDiscardShineFxPrefab);
            if (_cardShineFx != null)
            {
                _cardShineFx.gameObject.SetActive(false);
                _cardShineFx.transform.SetParentAsOrigin(transform);
            }

            _cardPlayParticules = Instantiate(CardDiscardParticulesPrefab) as GameObject;
            if (_cardPlayParticules != null)
            {
                _cardPlayParticules.transform.SetParentAsOrigin(transform);
                _particleSystem = _cardPlayParticules.GetComponent<ParticleSystem>();
            }

            _fadeAlphaAnimation = Instantiate(CardDiscardSkull);
            if (_fadeAlphaAnimation != null)
            {
                _fadeAlphaAnimation.gameObject.SetActive(false);
                _fadeAlphaAnimation.transform.SetParentAsOrigin(transform);
            }

            _fadeEmissivComponent = GetComponent<FX_FadeEmissivDiscard>();
        }

        /// <summary>
        /// The shine instance is left active here; the caller activates and plays it right away.
        /// </summary>
        private void InitializeHitSequenceAppearFxs()
        {
            _cardShineFx = Instantiate(CardAppearShineFxPrefab);
            if (_cardShineFx != null)
            {
                _cardShineFx.transform.SetParentAsOrigin(transform);
            }

            _cardPlayParticules = Instantiate(CardAppearParticulesPrefab) as GameObject;
            if (_cardPlayParticules != null)
            {
                _cardPlayParticules.transform.SetParentAsOrigin(transform);
                _particleSystem = _cardPlayParticules.GetComponent<ParticleSystem>();
            }

            _fadeEmissivComponent = GetComponent<FX_FadeEmissivAppear>();
        }

        /// <summary>
        /// These instances are placed at the card's world position but not parented, so they stay
        /// where the card was when the effect began.
        /// </summary>
        private void InitializeBackToDrawPileFxs()
        {
            _cardShineFx = Instantiate(CardDiscardShineFxPrefab);
            if (_cardShineFx != null)
            {
                _cardShineFx.gameObject.SetActive(false);
                _cardShineFx.transform.position = transform.position;
            }

            _cardPlayParticules = Instantiate(CardDiscardParticulesPrefab) as GameObject;
            if (_cardPlayParticules != null)
            {
                _cardPlayParticules.transform.position = transform.position;
                _particleSystem = _cardPlayParticules.GetComponent<ParticleSystem>();
            }

            _fadeEmissivComponent = GetComponent<FX_FadeEmissivPlay>();
        }

        /// <summary>
        /// Waits until the shine, emissive fade, particles and skull fade have all stopped, then
        /// destroys the three spawned objects. A null event skips the completion call.
        /// </summary>
        private IEnumerator WaitForDiscardedAnimationEnd(GraphicEvent graphicEvent)
        {
            while (_cardShineFx.enabled || _fadeEmissivComponent.enabled || _particleSystem.isPlaying || _fadeAlphaAnimation.enabled)
            {
                yield return null;
            }

            Destroy(_cardShineFx.gameObject);
            Destroy(_particleSystem.gameObject);
            Destroy(_fadeAlphaAnimation.gameObject);

            if (graphicEvent != null)
            {
                graphicEvent.OnEventDone();
            }
        }

        private IEnumerator SendHitSequenceAppearAnimationEndedEvent()
        {
            yield return StartCoroutine(WaitForEndOfFx(null));
        }

        private IEnumerator WaitForEndOfAppear()
        {
            yield return StartCoroutine(WaitForEndOfFx(null));
        }

        /// <summary>
        /// Destroys only the spawned shine and particle objects; the emissive fade is a component
        /// on the card and is left in place.
        /// </summary>
        private IEnumerator WaitForEndOfFx(GraphicEvent graphicEvent)
        {
            while (IsPlayingFx(graphicEvent))
            {
                yield return null;
            }

            Destroy(_cardShineFx.gameObject);
            Destroy(_particleSystem.gameObject);

            if (graphicEvent != null)
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Stops waiting early when the event was already treated. For example, an event marked
        /// treated while particles still play ends the wait on the next frame and the objects are
        /// destroyed mid-effect.
        /// </summary>
        private bool IsPlayingFx(GraphicEvent graphicEvent)
        {
            if (graphicEvent != null && graphicEvent.IsTreated)
            {
                return false;
            }

            return _cardShineFx.enabled || _fadeEmissivComponent.enabled || _particleSystem.isPlaying; 
        }
    }
}
