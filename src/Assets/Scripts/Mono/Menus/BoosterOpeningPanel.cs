/*
 * Runs the booster pack opening screen, from request to revealed cards. Pressing the open button
 * starts the wash machine animation and sends an OpenPackProfileCommand. On success the distinct
 * character classes of the returned cards are gathered and one locket bundle per class is loaded.
 * Once every load has reported back, SetCards builds the card objects and the animator is sent to
 * its end state. Machine events then swap FX, start the coroutine that lays the cards face-down in
 * the cover flow, and hide the machine. Each first tap reveals a card; once all are revealed, the
 * back button runs Animateout and the stored back handler is restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Shake;
using Assets.Scripts.NetworkClasses;
using TouchScript.Gestures;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
    public class BoosterOpeningPanel : UIBase
    {
        [Header("Buttons")]
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _openPackButton;
        /// <summary>
        /// World position given to the cover flow on every Init, so a new opening starts from the
        /// same place.
        /// </summary>
        [SerializeField] private Vector3 _coverFlowPosition = Vector3.zero;

        [Header("Cover Flow")]
        [SerializeField] private GameObject _cardListContainer;

        [Header("Wash Machine")]
        [SerializeField] private BoosterAnimatedObject _washMachineObject;

        [Header("Interface")]
        [SerializeField] private GameObject _header;
        [SerializeField] private TextMeshProUGUI _boosterLeftText;

        [SerializeField] private Animation _flashAnimation;

        [Header("Cover Flow")]
        [SerializeField] private BoosterCoverFlow _coverFlow;

        [Header("Rarity Class Texts")]
        [SerializeField] private TextMeshProUGUI _rarityClassTextWitness;
        /// <summary>
        /// World Y at which every rarity/class label is placed above its card.
        /// </summary>
        [SerializeField] private float _rarityClassTextPosY;

        [Header("FX")] 
        [SerializeField] private ParticleSystem _fxOpeningSteam;
        [SerializeField] private ParticleSystem _fxOpeningLoop;
        [SerializeField] private ParticleSystem _fxOpeningEnd;
        
        private GraphicCard3d _graphicCardPrefab;
        private List<GraphicCard3d> _cardList;


        /// <summary>
        /// Pool of five labels made in Awake; entry i belongs to the card at index i of _cardList.
        /// </summary>
        private TextMeshProUGUI[] _rarityClassTexts;


        // Booleans
        private bool _areCardsSet;

        // ints
        private int _cardOpenedCount;
        
        // Booster
        private Animator _washMachineAnimator;
        private BoosterOpeningStateBehavior _animationsBehaviour;

        /// <summary>
        /// Pack result held between the server reply and SetCards, then set back to null.
        /// </summary>
        private OpenPackResult _output;

        // Collections
        private List<CharacterClassType> _cardsClasses;

        // Ints
        private int _cardsClassesLoaded;

        // Booleans
        private bool _errorWhileLoadingBundles;

        // Callbacks
        private UnityAction _backButtonActionBackup;
        
        // Camera Shakes
        private List<RandomShake> _cameraShakes;

        // The flag is raised to 1 when the opening is done and back by clicking on the back button
        public bool IsBoosterOpened { get; set; }

        public Button BackButton { get { return _backButton; } }

        /// <summary>
        /// Runs once: loads the card prefab, builds the label pool, caches the machine Animator and
        /// subscribes to the machine's three events. _cameraShakes stays null when the scene has no
        /// RandomShake, which ShakeCamera checks.
        /// </summary>
        private void Awake()
        {
            _graphicCardPrefab = AssetLoadingUtilities.LoadGraphicCard3DPrefab();
            _cardList = new List<GraphicCard3d>(5);
            _rarityClassTexts = new TextMeshProUGUI[5];
            InstantiateRarityClassTexts();
            
            _washMachineAnimator = _washMachineObject.GetComponent<Animator>();
            _cardsClasses = new List<CharacterClassType>(5);

            var canvas = GetComponentInChildren<Canvas>();
            if(canvas != null)
                canvas.EnableBestCanvasScaler();
            
            // Camera Shakes
            var cameraShakes = GameObject.FindObjectsOfType<RandomShake>();
            if(cameraShakes.Any())
            {
                _cameraShakes = new List<RandomShake>();
                foreach (var shake in cameraShakes)
                {
                    _cameraShakes.Add(shake);
                }
            }

            _washMachineObject.ZoomReady += PlayZoomFx;
            _washMachineObject.CloseToEndReady += WashMachineAnimationNearlyEnded;
            _washMachineObject.StartEndAnim += StartEndAnim;
        }

        /// <summary>
        /// Paired with OnDisable so the open button gets one listener per enable; the steam effect
        /// plays while the machine waits idle.
        /// </summary>
        private void OnEnable()
        {
            _openPackButton.onClick.AddListener(OpenPackButtonHandler);
            _fxOpeningSteam.Play();
        }
        
        private void OnDisable () 
        {
            _openPackButton.onClick.RemoveListener(OpenPackButtonHandler);
        }

        /// <summary>
        /// Each clone starts at the panel origin and hidden; the witness itself is hidden too, so
        /// only clones ever show.
        /// </summary>
        private void InstantiateRarityClassTexts()
        {
            for (int i = 0; i < _rarityClassTexts.Length; i++)
            {
                var rarityClassText = Instantiate(_rarityClassTextWitness);
                rarityClassText.transform.SetParentAsOrigin(transform);
                rarityClassText.gameObject.SetActive(false);
                _rarityClassTexts[i] = rarityClassText;
            }

            _rarityClassTextWitness.gameObject.SetActive(false);
        }

        /// <summary>
        /// Prepares a new opening: shows the panel, machine, open button and header, clears
        /// IsBoosterOpened and the opened-card counter, resets the cover flow position, hooks the
        /// animator end handler and shows how many packs remain.
        /// </summary>
        public void Init()
        {
            // activate booster opening 
            gameObject.SetActive(true);
            _washMachineObject.gameObject.SetActive(true);
            IsBoosterOpened = false;
            
            _backButton.gameObject.SetActive(true);
            // If the profile contains more card pack, then the back button is constraint to the number of opened card pack
            _backButton.interactable = Menu.ClientProfileSession.HasOpenedOneCardPack;
            
            AskForBoosterCards();
            _cardOpenedCount = 0;
            _coverFlow.transform.position = _coverFlowPosition;
            
            // Init event handlers
            _animationsBehaviour = _washMachineAnimator.GetBehaviour<BoosterOpeningStateBehavior>();
            _animationsBehaviour.RegisterAnimationEndedHandler(WashMachineAnimationEndedHandler);
            
            _openPackButton.gameObject.SetActive(true);
            _header.SetActive(true);
            
            var count = Menu.ClientProfileSession.BoosterCount;
            _boosterLeftText.text = Strings.GetFormat(StringID.GENERAL_DESC_NUMBER_OF_CARD_PACK, count.ToString());
        }

        /// <summary>
        /// Hiding the open button right after launch keeps a second pack request from being sent
        /// during the animation.
        /// </summary>
        private void OpenPackButtonHandler()
        {
            LaunchOpeningPack();
            _openPackButton.gameObject.SetActive(false);
        }
        
        private void LaunchOpeningPack()
        {
            _backButton.gameObject.SetActive(false);
            _header.SetActive(false);
            _washMachineAnimator.SetTrigger("GoToStart");

            _fxOpeningSteam.Stop();
            _fxOpeningLoop.Play();

            SoundManager.Instance.PlaySound(GameSound.CardPackOpeningMachineActivated);
            
            // The server reply arrives in PackOpeningCompletedHandler; the machine animation runs
            // meanwhile.
            Menu.ClientProfileSession.RequestProfileCommand(new OpenPackProfileCommand(),
                PackOpeningCompletedHandler);
        }

        /// <summary>
        /// Only clears IsBoosterOpened; no request is made here.
        /// </summary>
        private void AskForBoosterCards()
        {
            IsBoosterOpened = false;
        }

        public void RemoveObjects()
        {
            _washMachineObject.gameObject.SetActive(false);
        }

        /// <summary>
        /// Callers that yield on this coroutine resume half a second after the flash starts.
        /// </summary>
        private IEnumerator PlayFlashAnimation()
        {
            _flashAnimation.Play();
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Started by the machine's near-end event; polls each frame until SetCards has raised
        /// _areCardsSet, then flashes and shows the cards.
        /// </summary>
        private IEnumerator LaunchMinicardAnimation()
        {
            while (!_areCardsSet)
            {
                yield return null;
            }

            yield return StartCoroutine(PlayFlashAnimation());

            SoundManager.Instance.PlaySound(GameSound.CardPackOpeningDeckOpening);

            foreach (var card in _cardList)
            {
                _coverFlow.AddCard(card);
                card.ShowCardBack();
                card.ShowRarityIcon(false);
                card.PlayAppearFx();
                // The first tap on a card goes to RevealCard, which swaps this handler for ZoomOn.
                card.GetComponent<TapGesture>().Tapped += RevealCard;
            }
            
            _coverFlow.DisplayInitialState();

            // Set only after the cards are shown, so outside code reads true once the opening is
            // done.
            IsBoosterOpened = true;

            _washMachineObject.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reveals the tapped card, labels it, zooms on it and may shake the camera. With 5 cards,
        /// the fifth reveal makes _cardOpenedCount 5, equal to the list count, so the back button
        /// comes back wired to Animateout. RemoveAllListeners also drops the stored back handler,
        /// which Animateout re-adds.
        /// </summary>
        private void RevealCard(object sender, EventArgs e)
        {
            var tapGesture = (TapGesture) sender;
            var card = tapGesture.GetComponent<GraphicCard3d>();
            card.RevealBoosterCard();
            card.GetComponent<TapGesture>().Tapped -= RevealCard;
            card.GetComponent<TapGesture>().Tapped += ZoomOn;
            SetRarityClassText(card);

            _coverFlow.ZoomOnCard(card);
            ShakeCamera(card);
            _cardOpenedCount ++;

            if (_cardOpenedCount == _cardList.Count)
            {
                _backButton.gameObject.SetActive(true);
                _backButton.onClick.RemoveAllListeners();
                _backButton.onClick.AddListener(Animateout);
                _backButton.interactable = true;
            }
            
            // Sets the sound switches on the card object before the reveal sound, so the cue plays
            // its foil or regular and rarity variant.
            string rarityType = (card.IsFoil) ? "Foil" : "Regular";
            SoundManager.Instance.SetSwitch("CardAlternateRarity", rarityType, card.gameObject);
            SoundManager.Instance.SetSwitch("CardRarity", card.CardInfo.Rarity.ToString(), card.gameObject);
            SoundManager.Instance.PlaySound(GameSound.CardPackOpeningRevealCard, card.gameObject);
        }

        private void ShakeCamera(GraphicCard3d card)
        {
            // Uses the enum's order: only SuperRare and any rarity declared after it shake the
            // camera.
            if (card.CardInfo.Rarity < CardRarity.SuperRare || _cameraShakes == null) 
                return;
            
            foreach (var shake in _cameraShakes)
            {
                shake.PlayShake(null);
            }
        }

        private void ZoomOn(object sender, EventArgs e)
        {
            var tapGesture = (TapGesture) sender;
            _coverFlow.ZoomOnCard(tapGesture.GetComponent<GraphicCard3d>());
        }

        /// <summary>
        /// Ends the reveal phase: taps no longer zoom, the back button is given back its external
        /// handler, labels are hidden and reset to local zero under their current parent, and the
        /// cover flow plays its exit.
        /// </summary>
        private void Animateout()
        {
            foreach (var card in _cardList)
            {
                card.GetComponent<TapGesture>().Tapped -= ZoomOn;
            }
            
            _backButton.onClick.RemoveListener(Animateout);
            _backButton.onClick.AddListener(_backButtonActionBackup);

            foreach (var rarityText in _rarityClassTexts)
            {
                rarityText.gameObject.SetActive(false);
                rarityText.transform.localPosition = Vector3.zero;
            }
            
            _coverFlow.Animateout();
        }

        /// <summary>
        /// Finds the label by the card's index in _cardList and logs an error for a card not in
        /// that list. The label is reparented next to the card and placed at the card's X, the
        /// fixed Y and the card's Z minus 10. Its text is the rarity name, a space, then the class
        /// name.
        /// </summary>
        private void SetRarityClassText(GraphicCard3d graphicCard)
        {
            var cardIdx = _cardList.IndexOf(graphicCard);
            
            if (cardIdx < 0)
            {
                Debug.LogErrorFormat(graphicCard, "Cannot set rarity class text for {0}", 
                    graphicCard.CardInfo.Name);
                return;
            }

            var text = _rarityClassTexts[cardIdx];
            text.gameObject.SetActive(true);
            text.transform.SetParentAsOrigin(graphicCard.transform.parent);

            var pos = graphicCard.transform.position;
            pos.y = _rarityClassTextPosY;
            pos.z -= 10f;
            text.transform.position = pos;

            text.text = string.Concat(Strings.GetCardRarityName(graphicCard.CardInfo.Rarity), " ", 
                Strings.GetCharacterClassLocalizedName(graphicCard.CardInfo.Class));
        }

        /// <summary>
        /// Destroys any previous cards, then adds regular cards before foil ones, so foils always
        /// come last in the list and in the cover flow. Raising _areCardsSet releases
        /// LaunchMinicardAnimation.
        /// </summary>
        public void SetCards(List<int> regularCardsId, List<int> foilCardsId)
        {
            foreach (var card in _cardList)
            {
                _coverFlow.RemoveCard(card);
                Destroy(card.gameObject);
            }

            _cardList.Clear();

            foreach (var cardId in regularCardsId)
            {
                AddCard(cardId, false);
            }

            foreach (var cardId in foilCardsId)
            {
                AddCard(cardId, true);
            }

            _areCardsSet = true;
        }

        /// <summary>
        /// New cards start inactive under the card container.
        /// </summary>
        private void AddCard(int cardId, bool isFoil)
        {
            var card = Instantiate(_graphicCardPrefab);
            _cardList.Add(card);
            card.Initialize(cardId, isFoil);
            card.gameObject.SetActive(false);
            card.transform.SetParentAsOrigin(_cardListContainer.transform);
        }

        /// <summary>
        /// Tears down an opening: destroys each card, hides the label at the same index,
        /// force-closes the cover flow, lowers _areCardsSet and unloads every class bundle loaded
        /// for these cards.
        /// </summary>
        public void ClearCards()
        {
            for (var i = 0; i < _cardList.Count; i++)
            {
                var card = _cardList[i];
                _coverFlow.RemoveCard(card);
                Destroy(card.gameObject);
                _rarityClassTexts[i].gameObject.SetActive(false);
            }
            
            _coverFlow.ForceClose();
            _areCardsSet = false;
            _cardList.Clear();

            foreach (var cld in _cardsClasses)
            {
                AssetLoadingUtilities.UnloadCardLocketsBundle(cld);
            }
            _cardsClasses.Clear();
        }

#region PackOpening

        /// <summary>
        /// On success with an OpenPackResult, bundle loading starts; a reply with another payload
        /// type leaves _output null and nothing more happens. On failure the error is logged, a
        /// connection popup opens and the back button is shown again.
        /// </summary>
        private void PackOpeningCompletedHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success)
            {
                _output = (args as ProfileTaskCompleteEventArgs).output.data as OpenPackResult;
                if (_output != null)
                {
                    LoadCards();
                }
            }
            else
            {
                Debug.LogErrorFormat("Code: {0} - Message: {1}", args.errorCode.ToString(), args.errorMessage);
                GenericPopup.OpenPopupError(Strings.Get(StringID.ERROR_DESC_CONNECTION_LOST));
                _backButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Resets the callback counter and error flag before requesting, because CardsBundleLoaded
        /// compares the count with _cardsClasses.Count.
        /// </summary>
        private void LoadCards()
        {
            ComputeCardsClasses();

            _cardsClassesLoaded = 0;
            _errorWhileLoadingBundles = false;
            foreach (var cls in _cardsClasses)
            {
                AssetLoadingUtilities.LoadCardLocketsBundle(cls, CardsBundleLoaded);
            }
        }

        private void ComputeCardsClasses()
        {
            AddCardsClasses(_output.OpenedRegularCardsId);
            AddCardsClasses(_output.OpenedFoilCardsId);
        }

        /// <summary>
        /// Adds each class once; for cards of classes A, A and B the list becomes [A, B], so two
        /// bundles are requested. Ids missing from the database are logged and skipped.
        /// </summary>
        private void AddCardsClasses(List<int> cardsIds)
        {
            foreach (var id in cardsIds)
            {
                var card = Globals.CardsDatabase.FindCard(id);
                if (card != null)
                {
                    if (!_cardsClasses.Contains(card.Class))
                    {
                        _cardsClasses.Add(card.Class);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("BoosterOpeningPanel - Cannot get card info of card {0}", id.ToString());
                }
            }
        }

        /// <summary>
        /// Counts every callback, failed or not, and keeps the error flag once set. With three
        /// classes where the second load fails, nothing is decided until the third callback, which
        /// takes the error path: popup and a usable back button.
        /// </summary>
        private void CardsBundleLoaded(LoadAssetBundleCallbackArgs args)
        {
            if (args.Error)
            {
                _errorWhileLoadingBundles = true;
            }

            _cardsClassesLoaded++;

            if (_cardsClassesLoaded == _cardsClasses.Count)
            {
                if (!_errorWhileLoadingBundles)
                {
                    SetCards(_output.OpenedRegularCardsId, _output.OpenedFoilCardsId);
                    _output = null;

                    // Sends the machine to its end state; its events then call StartEndAnim and
                    // WashMachineAnimationNearlyEnded.
                    _washMachineAnimator.SetTrigger("GoToEnd");
                }
                else
                {
                    Debug.LogError("BoosterOpeningPanel - One or more cards bundles were not properly loaded!");
                    GenericPopup.OpenPopupError(Strings.Get(StringID.MESSAGE_ERROR_FAIL_TO_LOAD_RESSOURCE));
                    _backButton.gameObject.SetActive(true);
                    _backButton.interactable = true;
                }
            }
        }
#endregion

#region WashMachine
         /// <summary>
         /// Stops the loop FX and clears its live particles so they do not overlap the end burst.
         /// </summary>
         public void StartEndAnim(object sender, EventArgs eventArgs)
         {
             _fxOpeningLoop.Stop();
             _fxOpeningLoop.Clear();
             _fxOpeningEnd.Play();
         }

        /// <summary>
        /// Starts the card display while the machine is still finishing.
        /// </summary>
        private void WashMachineAnimationNearlyEnded(object sender, EventArgs eventArgs)
        {
            StartCoroutine(LaunchMinicardAnimation());
        }

        /// <summary>
        /// Called through the state behaviour at the end of the machine animation; hides the
        /// machine.
        /// </summary>
        private void WashMachineAnimationEndedHandler()
        {
            RemoveObjects();
        }
        #endregion

        /// <summary>
        /// Keeps the action so Animateout can reattach it after the reveal phase removed all back
        /// button listeners.
        /// </summary>
        public void SetBackButtonClickHandler(UnityAction action)
        {
            _backButtonActionBackup = action;
            _backButton.onClick.AddListener(action);
        }

        /// <summary>
        /// Loads the zoom FX prefab by name, places it under the panel centred on X, and lets
        /// CoPlayHudFx destroy it when done; nothing happens if the prefab does not load.
        /// </summary>
        public void PlayZoomFx(object sender, EventArgs eventArgs)
        {
            var zoomPrefab = AssetLoadingUtilities.LoadFxPrefab("FX_HUD_ZoomFight");
            if (zoomPrefab != null)
            {
                var fx = Instantiate(zoomPrefab);
                fx.transform.SetParentAsOrigin(transform);

                var pos = fx.transform.localPosition;
                pos.x = 0;
                fx.transform.localPosition = pos;
                StartCoroutine(CoPlayHudFx(fx));
            }
        }

        /// <summary>
        /// Waits one frame after Play before polling isPlaying, then destroys the instance once its
        /// particles stop, or at once if it has no ParticleSystem.
        /// </summary>
        private IEnumerator CoPlayHudFx(GameObject fx)
        {
            var particleSys = fx.GetComponentInChildren<ParticleSystem>();
            if (particleSys != null)
            {
                particleSys.Play();
                yield return null;

                while (particleSys.isPlaying)
                {
                    yield return null;
                }
            }

            Destroy(fx);
        }

    }
}
