/*
 * Shows an end-of-game reward panel with up to three reward slots, or an unlock-character panel,
 * and drives both through Animator triggers. Display and DisplayUnlockChar either animate the
 * panel in and fill it at once, or, if it is already visible, trigger a reload and keep the fill
 * in _callback until PanelReloadAnimationCompleteHandler runs it. Gift slots stay closed until
 * clicked, and each click opens a zoom view. Closing the last one fires the continue button's
 * listeners. Undisplay unloads the card bundles this module loaded and triggers the close, after
 * which OnCloseAnimationEnded hides everything and runs the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.SpriteSheetsHolders.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public class RewardModule : MonoBehaviour
    {
        [SerializeField] private GameObject _window;
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private TextMeshProUGUI _rewardDescriptionText;
        [SerializeField] private RewardZoomModule _rewardZoomPrefab;

        /// <summary>
        /// Parallel lists indexed by reward slot. Entry i of each belongs to the i-th reward passed
        /// to SetRewardList, so each must hold at least as many entries as any reward list shown.
        /// </summary>
        [SerializeField] private List<Button> _rewardButtonList = new List<Button>(3);
        [SerializeField] private List<TextMeshProUGUI> _rewardButtonTextList = new List<TextMeshProUGUI>(3);
        [SerializeField] private List<Image> _rewardButtonIconList = new List<Image>(3);
        [SerializeField] private List<GameObject> _rewardLockList = new List<GameObject>(3);
        /// <summary>
        /// Pointing hands that animate a press over gift buttons that are still closed.
        /// </summary>
        [SerializeField] private List<PressingHand> _rewardMovingHandist = new List<PressingHand>(3);

        [SerializeField] private TextMeshProUGUI _unlockCharacterText;
        [SerializeField] private Image _unlockCharacterImage;

        [SerializeField] private GameObject _rewardPanelContent;
        [SerializeField] private GameObject _unlockCharacterPanelContent;

        [SerializeField] private Button _tapToContinueButton;
        [SerializeField] private GameObject _tapToContinueTextGo;
        [SerializeField] private ParticleSystem _winFx;

        /// <summary>
        /// The zoom view of the gift currently open. CloseGift removes its listener and destroys
        /// it.
        /// </summary>
        private RewardZoomModule _giftZoom;
        /// <summary>
        /// Rewards currently shown. FillInfos sets this to null on the unlock-character panel, and
        /// AreThereGiftsInRewards and PanelAnimationCompleteHandler check for that null.
        /// </summary>
        private List<RewardParameters> _rewardList = new List<RewardParameters>(3);
        /// <summary>
        /// Shared by two flows. Reload stores the deferred FillInfos here and
        /// PanelReloadAnimationCompleteHandler runs and clears it. Undisplay stores the caller's
        /// callback for OnCloseAnimationEnded, so a pending reload fill is replaced if Undisplay
        /// comes first.
        /// </summary>
        private UnityAction _callback;
        /// <summary>
        /// Per-slot opened flags, where non-gift rewards count as opened at once. The array has
        /// three slots, so a reward list must not exceed three entries.
        /// </summary>
        private bool[] _isRewardOpenList = new bool[3];
        private RewardIconsSpriteSheet _rewardIcons;

        /// <summary>
        /// Card bundles this module started loading for gifts, each listed once. Undisplay unloads
        /// and clears them. A bundle that was already loaded when a gift needed it is never added,
        /// so it stays loaded.
        /// </summary>
        private List<EAssetBundle> _loadedAssetBundle = new List<EAssetBundle>(3);

        private void OnDestroy()
        {
            _rewardIcons = null;
        }

        /// <summary>
        /// True from activation until Revoke deactivates the object, which includes the whole close
        /// animation.
        /// </summary>
        public bool IsDisplayed
        {
            get { return gameObject.activeSelf; }
        }

        /// <summary>
        /// Must run before the first Display. It loads the icon sheet that SetRewardList reads, and
        /// it hides and stops every slot element so that slots without a reward stay hidden.
        /// </summary>
        public void Init()
        {
            foreach (Button rewardButton in _rewardButtonList)
            {
                rewardButton.gameObject.SetActive(false);
            }

            foreach (TextMeshProUGUI rewardButtonText in _rewardButtonTextList)
            {
                rewardButtonText.gameObject.SetActive(false);
            }

            foreach (PressingHand hand in _rewardMovingHandist)
            {
                hand.gameObject.SetActive(false);
                hand.Stop();
            }

            foreach (GameObject rewardLock in _rewardLockList)
            {
                rewardLock.SetActive(false);
            }

            // The scaler is only adjusted when a Canvas sits on this same object.
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.EnableBestCanvasScaler();
            }

            _rewardIcons = AssetLoadingUtilities.LoadRewardIconsSpriteSheet();
        }

        /// <summary>
        /// Resets the slots the same way Init does but keeps the icon sheet. It then deactivates
        /// the object, so the next Display takes the animate-in path.
        /// </summary>
        private void Revoke()
        {
            foreach (Button rewardButton in _rewardButtonList)
            {
                rewardButton.gameObject.SetActive(false);
            }

            foreach (TextMeshProUGUI rewardButtonText in _rewardButtonTextList)
            {
                rewardButtonText.gameObject.SetActive(false);
            }

            foreach (PressingHand hand in _rewardMovingHandist)
            {
                hand.gameObject.SetActive(false);
                hand.Stop();
            }

            foreach (GameObject rewardLock in _rewardLockList)
            {
                rewardLock.SetActive(false);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Display the full reward module with title, display text and reward list 
        /// </summary>
        public void Display(string rewardScreenTitle, string rewardText, List<RewardParameters> rewardList)
        {
            SoundManager.Instance.PlaySound(GameSound.EndGamePanelReward);
            // Continuing is blocked while the panel animates. SetTapToContinueButtonClickable
            // turns it back on.
            _tapToContinueButton.enabled = false;
            // A visible panel is refreshed through the reload animation instead of being animated
            // in again.
            if (gameObject.activeSelf)
            {
                //reload content by animation
                Reload(rewardScreenTitle, rewardText, rewardList, string.Empty, string.Empty, null, false);
                PlayFireworksFx();
            }
            else
            {
                // configure module parts
                if (_unlockCharacterPanelContent != null)
                {
                    _unlockCharacterPanelContent.SetActive(false);
                }

                _rewardPanelContent.SetActive(true);

                // Hidden here. Within this class, only CloseGift shows it again, and only when
                // gifts remain closed.
                _window.SetActive(false);

                // activate module
                gameObject.SetActive(true);

                //display content by animation
                AnimateIn(rewardScreenTitle, rewardText, rewardList, string.Empty, string.Empty, null, false);
            }
        }

        /// <summary>
        /// Display the RewardModule in a special mode : unlock character display.
        /// We do not display the default interface here as we need specific display
        /// </summary>
        public void DisplayUnlockChar(string unlockCharTitle, string unlockCharDesc, Sprite unlockCharImage)
        {
            // Same flow as Display, except no reward sound is played and no fireworks play on
            // reload.
            _tapToContinueButton.enabled = false;
            if (gameObject.activeSelf)
            {
                //reload content by animation
                Reload(string.Empty, string.Empty, null, unlockCharTitle, unlockCharDesc, unlockCharImage, true);
            }
            else
            {
                // configure module parts
                if (_unlockCharacterPanelContent != null)
                {
                    _unlockCharacterPanelContent.SetActive(true);
                }

                _rewardPanelContent.SetActive(false);
                _window.SetActive(false);

                // activate module
                gameObject.SetActive(true);

                //display content by animation
                AnimateIn(string.Empty, string.Empty, null, unlockCharTitle, unlockCharDesc, unlockCharImage, true);
            }
        }

        /// <summary>
        /// unactivate module by play unactivation animation.
        /// </summary>
        public void Undisplay()
        {
            Undisplay(null);
        }

        public void Undisplay(UnityAction callback)
        {
            SoundManager.Instance.PlaySound(GameSound.EndGamePanelRewardVanished);

            // Kept for OnCloseAnimationEnded, and null is allowed.
            _callback = callback;
            foreach (EAssetBundle bundle in _loadedAssetBundle)
            {
                AssetBundleManager.UnloadAssetBundle(bundle);
            }

            _loadedAssetBundle.Clear();

            // Revoke and the callback run only when OnCloseAnimationEnded is called after this
            // trigger.
            gameObject.GetComponent<Animator>().SetTrigger("HasToClose");
        }

        /// <summary>
        /// Revoke deactivates the object before the callback runs, so the callback already sees
        /// IsDisplayed as false. _callback is not cleared here.
        /// </summary>
        public void OnCloseAnimationEnded()
        {
            Revoke();

            // invoke callback
            if (_callback != null)
            {
                _callback();
            }
        }

        /// <summary>
        /// Nothing is filled yet. The new content is captured in a closure and applied by
        /// PanelReloadAnimationCompleteHandler, so the old content stays visible during the reload
        /// animation.
        /// </summary>
        private void Reload(string rewardScreenTitle, string rewardText, List<RewardParameters> rewardList, string unlockCharTitle, string unlockCharDesc,
                            Sprite UnlockCharImage, bool isUnlockPanel)
        {
            SoundManager.Instance.PlaySound(GameSound.EndGamePanelRewardSwitch);
            gameObject.GetComponent<Animator>().SetTrigger("HasToReload");

            _callback = () =>
                        FillInfos(rewardScreenTitle, rewardText, rewardList, unlockCharTitle, unlockCharDesc, UnlockCharImage, isUnlockPanel);
        }

        /// <summary>
        /// Runs once the panel animation completes. Continue becomes clickable only if no reward is
        /// a gift or every gift is open. For example, rewards [gift, coins] with the gift still
        /// closed give flags [false, true], so continue stays disabled. Hands start only on the
        /// reward panel, because _rewardList is null on the unlock panel.
        /// </summary>
        public void PanelAnimationCompleteHandler()
        {
            bool containsGifts = AreThereGiftsInRewards();
            SetTapToContinueButtonClickable(!containsGifts || AreAllGiftOpened());

            if (_rewardList != null)
            {
                ActivateHands();
            }
        }

        /// <summary>
        /// Applies the fill captured by Reload and clears it so it runs once. It then sets
        /// ReloadReady so the animator can move on.
        /// </summary>
        public void PanelReloadAnimationCompleteHandler()
        {
            // invoke callback
            if (_callback != null)
            {
                _callback();
                _callback = null;
            }

            gameObject.GetComponent<Animator>().SetTrigger("ReloadReady");
        }

        /// <summary>
        /// Toggles both the Button and its graphic's raycast target, so while off the graphic
        /// neither reacts to taps nor blocks raycasts.
        /// </summary>
        private void SetTapToContinueButtonClickable(bool on)
        {
            _tapToContinueButton.enabled = on;

            Graphic graphic = _tapToContinueButton.targetGraphic;
            if (graphic != null)
            {
                graphic.raycastTarget = on;
            }
        }

        /// <summary>
        /// check if we need to init gift box after animation
        /// </summary>
        private bool AreThereGiftsInRewards()
        {
            // Null means the unlock-character panel is showing, which has no gifts.
            if (_rewardList == null)
            {
                return false;
            }

            return _rewardList.Any(rewardParameterse => rewardParameterse.IsInGiftBox);
        }

        /// <summary>
        /// animate in
        /// </summary>
        private void AnimateIn(string rewardScreenTitle, string rewardText, List<RewardParameters> rewardList, string unlockCharTitle,
                               string unlockCharDesc, Sprite UnlockCharImage, bool isUnlockPanel)
        {
            // Unlike Reload, the content is filled in the same call that sets the animation
            // trigger.
            gameObject.GetComponent<Animator>().SetTrigger("BeginAnimation");
            FillInfos(rewardScreenTitle, rewardText, rewardList, unlockCharTitle, unlockCharDesc, UnlockCharImage, isUnlockPanel);
            PlayFireworksFx();
        }

        /// <summary>
        /// fill inner data after panel is set.
        /// </summary>
        private void FillInfos(string rewardScreenTitle, string rewardText, List<RewardParameters> rewardList, string unlockCharTitle,
                               string unlockCharDesc, Sprite unlockCharImage, bool isUnlockPanel)
        {
            if (_unlockCharacterPanelContent != null)
            {
                _unlockCharacterPanelContent.SetActive(isUnlockPanel);
            }

            // Both panels are toggled again here because a reload can switch between reward and
            // unlock modes.
            _rewardPanelContent.SetActive(!isUnlockPanel);

            _headerText.text = isUnlockPanel ? unlockCharTitle : rewardScreenTitle;
            // In unlock mode this receives the empty string passed by DisplayUnlockChar.
            _rewardDescriptionText.text = rewardText;

            // Shown by default. SetRewardList hides it again when any reward is a gift.
            _tapToContinueTextGo.SetActive(true);

            if (rewardList != null)
            {
                SetRewardList(rewardList);
            }
            else
            {
                // Null marks unlock mode for the later gift and hand checks.
                _rewardList = null;
            }

            // UnlockChara stuff
            if (_unlockCharacterPanelContent != null)
            {
                // In reward mode these receive the empty string and a null sprite.
                _unlockCharacterText.text = unlockCharDesc;
                _unlockCharacterImage.sprite = unlockCharImage;
            }
        }

        /// <summary>
        /// Starts a hand only over gifts not yet opened, and needs a non-null _rewardList. Hands
        /// for other slots are left as they are.
        /// </summary>
        private void ActivateHands()
        {
            for (int i = 0; i < _rewardList.Count; i++)
            {
                if (_rewardList[i].IsInGiftBox && !_isRewardOpenList[i])
                {
                    _rewardMovingHandist[i].StartPress(_rewardButtonList[i]);
                }
            }
        }

        /// <summary>
        /// fill the reward buttons in the module
        /// </summary>
        private void SetRewardList(List<RewardParameters> rewardList)
        {
            // Stores the caller's list reference rather than a copy. Slots past rewardList.Count
            // are not touched here.
            _rewardList = rewardList;
            for (int i = 0; i < rewardList.Count; i++)
            {
                //Get the icon to display
                Sprite icon = rewardList[i].IsInGiftBox ? _rewardIcons.GiftIcon : _rewardIcons.GetIconFromRewardType(rewardList[i].Type);
                // Gifts show the generic gift icon so their content stays hidden until opened.
                _rewardButtonIconList[i].sprite = icon;

                if (rewardList[i].IsInGiftBox)
                {
                    //Init Clickable gift button
                    _rewardButtonList[i].interactable = true;
                    // Drops listeners from earlier displays before adding the one for this reward.
                    _rewardButtonList[i].onClick.RemoveAllListeners();
                    _isRewardOpenList[i] = false;

                    // A loop-local copy, so each closure captures its own slot rather than the
                    // shared loop variable.
                    int index = i;

                    //We need to preload
                    if (rewardList[i].Type == RewardType.Card || rewardList[i].Type == RewardType.FoilCard ||
                        rewardList[i].Type == RewardType.SeasonResetCard)
                    {
                        //Find Card class
                        CharacterClassType classType = Globals.CardsDatabase.FindCard(rewardList[i].ValueId).Class;
                        // Card gifts need their class's card bundle before they can open. Their
                        // click listener is added only once that bundle is loaded.
                        EAssetBundle bundle = AssetLoadingUtilities.GetSpecificCardAssetBundle(classType);
                        // While the bundle loads, the button has no listener. SetGiftClickable
                        // adds it from the load callback.
                        if (!AssetBundleManager.IsAssetBundleLoaded(bundle))
                        {
                            // Avoids listing a bundle twice when two card gifts share a class, so
                            // Undisplay unloads it only once.
                            if (!_loadedAssetBundle.Contains(bundle))
                            {
                                _loadedAssetBundle.Add(bundle);
                            }

                            //Load Card Locket Bundle corresponding to cardClass
                            AssetLoadingUtilities.LoadCardLocketsBundle(classType, loadAssetBundleCallbackArgs => SetGiftClickable(index, loadAssetBundleCallbackArgs));
                        }
                        else
                        {
                            _rewardButtonList[index].onClick.AddListener(() => OpenGift(index));
                        }
                    }
                    else
                    {
                        _rewardButtonList[index].onClick.AddListener(() => OpenGift(index));
                    }

                    // Hidden while any gift is present; gifts must be opened before continuing.
                    _tapToContinueTextGo.SetActive(false);
                }
                else
                {
                    //Display text value
                    TextMeshProUGUI rewardButtonText = _rewardButtonTextList[i];
                    // Non-gift rewards show their amount directly on the button.
                    rewardButtonText.text = rewardList[i].Amount.ToString();
                    rewardButtonText.gameObject.SetActive(true);

                    //Deactivate non interactable button
                    _rewardButtonList[i].interactable = false;
                    // Counted as open so AreAllGiftOpened only waits on gifts.
                    _isRewardOpenList[i] = true;
                }

                // For a non-VIP profile, VIP rewards show a lock and lose their click listeners. A
                // gift here keeps its open flag false, since nothing opens it.
                if (rewardList[i].IsVipReward && !Menu.ClientProfileSession.Profile.IsVIP)
                {
                    _rewardLockList[i].SetActive(true);
                    _rewardButtonList[i].onClick.RemoveAllListeners();
                }

                _rewardButtonList[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Load callback for a card bundle. On error, the gift is marked open and its hand stopped,
        /// and continue is enabled if that was the last closed gift. On success, the listener is
        /// added unless the slot is VIP-locked, repeating the check SetRewardList made because the
        /// load can finish later.
        /// </summary>
        private void SetGiftClickable(int index, LoadAssetBundleCallbackArgs args)
        {
            if (args.Error == true)
            {
                Debug.LogError("RewardModule - Cards bundle is not properly loaded!");
                _isRewardOpenList[index] = true;
                _rewardMovingHandist[index].Stop();
                _rewardMovingHandist[index].gameObject.SetActive(false);
                if (AreAllGiftOpened())
                {
                    SetTapToContinueButtonClickable(true);
                }
            }
            else if (!(_rewardList[index].IsVipReward && !Menu.ClientProfileSession.Profile.IsVIP))
            {
                _rewardButtonList[index].onClick.AddListener(() => OpenGift(index));
            }
        }

        private void OpenGift(int index)
        {
            InitGift(index);
            // Marked open before the zoom closes, so CloseGift's check already counts it.
            _isRewardOpenList[index] = true;
            _rewardMovingHandist[index].Stop();
            _rewardMovingHandist[index].gameObject.SetActive(false);
            SoundManager.Instance.PlaySound(GameSound.EndGameRewardOpenReward);
        }

        private void InitGift(int index)
        {
            // The zoom is parented to this module and stretched over it. Clicking anywhere on it
            // calls CloseGift.
            _giftZoom = Instantiate(_rewardZoomPrefab);
            _giftZoom.Initialize(_rewardList[index]);
            _giftZoom.GetComponent<Button>().onClick.AddListener(CloseGift);

            RectTransform rewardZoomTransform = _giftZoom.GetComponent<RectTransform>();
            RectTransform rewardParent = this.GetComponent<RectTransform>();
            rewardZoomTransform.SetParentAsRectOrigin(rewardParent);
            rewardZoomTransform.SetRectAsStrech();

            // force size after set as child
            rewardZoomTransform.sizeDelta = rewardParent.sizeDelta;
        }

        /// <summary>
        /// After the last gift closes, the continue button's listeners are invoked directly, even
        /// if the button is disabled. Otherwise the window is shown and hands restart on the
        /// remaining gifts.
        /// </summary>
        private void CloseGift()
        {
            _giftZoom.GetComponent<Button>().onClick.RemoveAllListeners();
            Destroy(_giftZoom.gameObject);
            if (AreAllGiftOpened())
            {
                _tapToContinueButton.onClick.Invoke();
            }
            else
            {
                _window.SetActive(true);
                if (_rewardList != null)
                {
                    ActivateHands();
                }
            }
        }

        /// <summary>
        /// Checks only the first _rewardList.Count flags, so flags left from a longer earlier list
        /// are ignored. An empty list counts as all open, and a null list is not allowed.
        /// </summary>
        private bool AreAllGiftOpened()
        {
            bool areAllOpened = true;
            for (int i = 0; i < _rewardList.Count; i++)
            {
                if (!_isRewardOpenList[i])
                {
                    areAllOpened = false;
                }
            }

            return areAllOpened;
        }

        public void PlayFireworksFx()
        {
            if (_winFx != null)
            {
                _winFx.Play();
            }
        }

        /// <summary>
        /// Replaces every listener, so only the latest action runs on continue, whether tapped or
        /// invoked by CloseGift.
        /// </summary>
        public void SetClickAction(UnityAction action)
        {
            _tapToContinueButton.onClick.RemoveAllListeners();
            _tapToContinueButton.onClick.AddListener(action);
        }
    }
}
