/*
 * Runs a timed fury-selection panel for one character class. Display shows the panel, sets up one
 * button per fury (unlocked only below the given count), preselects the fury last used for that
 * class and starts a 15-second deadline. Update counts that deadline down each frame, drives the
 * progress bar and countdown text, and ends the choice when time runs out; the choose button ends
 * it early. EndFuryChoice sends the selected fury's database id to the server, saves the fury as
 * last used and invokes the choice callback; with no network gateway the error callback runs
 * instead. StopFuryChoice clears the deadline and the callback and hides the panel.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.NetworkClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
  public class FuryModule : BasicMenuButtonGroup
  {
    private const float EndFuryChoiceTime = 15f;
    /// <summary>
    /// Equals 1/15, so multiplying the remaining seconds by it gives the fraction of the window
    /// left; for example, 6 s remaining gives 0.4.
    /// </summary>
    private const float EndFuryChoiceTimeReverse = 0.06666667f;

    [SerializeField]
    private TextMeshProUGUI _selectedFuryTitle;
    [SerializeField]
    private TextMeshProUGUI _selectedFuryDescription;
    [SerializeField]
    private TextMeshProUGUI _furyLockedText;
    [SerializeField]
    private Button _chooseFuryButton;
    [SerializeField]
    private TextMeshProUGUI _endFuryChoiceTimerText;
    [SerializeField]
    private ProgressBar _progressBar;
    [SerializeField]
    private RectTransform _container;
    [SerializeField]
    private RectTransform _tutorialTextRect;

    private CharacterClass _characterClass;
    private CardHolder _selectedFury;
    private int _selectedFuryIdx;
    /// <summary>
    /// Absolute deadline in milliseconds, on the same clock as Update; -1 means no countdown is
    /// running.
    /// </summary>
    private long _endFuryChoiceTimeout;
    /// <summary>
    /// Grace deadline that holds off ending the choice after a long frame gap; -1 means none was
    /// ever set.
    /// </summary>
    private long _endFuryChoiceTimeoutExtra;
    private long _lastTime;
    private float _containerBaseHeight;
    private UnityAction _endFuryChoiceAction;
    private UnityAction _endFuryErrorAction;

    private void Awake()
    {
      _endFuryChoiceTimeout = -1;
      _endFuryChoiceTimeoutExtra = -1;
      _lastTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
      _selectedFury = null;

      _containerBaseHeight = _container.sizeDelta.y;
      _tutorialTextRect.gameObject.SetActive(false);
      _furyLockedText.gameObject.SetActive(false);
    }

    private void Update()
    {
      long currentTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
      // A gap of more than 3000 ms between frames (for example, a suspended app) adds 3 s of
      // grace, so the choice is not ended the instant the app resumes.
      if (currentTime - _lastTime > 3000)
        _endFuryChoiceTimeoutExtra = currentTime + 3000;
      _lastTime = currentTime;      

      if (_endFuryChoiceTimeout > 0)
      {
        if (currentTime > _endFuryChoiceTimeout)
        {
          // Ends only when no grace period exists or the grace period has also passed.
          if (_endFuryChoiceTimeoutExtra < 0 || currentTime > _endFuryChoiceTimeoutExtra)
          {
            EndFuryChoice();
          }
        }
        else
        {         
          // Converts milliseconds to seconds; with 6500 ms left, the bar shows about 0.433 and the
          // text shows 7 because of CeilToInt.
          float timeRemaining = 0.001f * ( _endFuryChoiceTimeout - currentTime );
          _progressBar.SetPercent(EndFuryChoiceTimeReverse * timeRemaining);

          _endFuryChoiceTimerText.text = Mathf.CeilToInt(timeRemaining).ToString();
        }
      }
    }

    public void Display(CharacterClassType characterClassType, int furiesCount, UnityAction choiceCallback, UnityAction errorCallback)
    {
      gameObject.SetActive(true);

      _endFuryChoiceAction = choiceCallback;
      _endFuryErrorAction = errorCallback;
      _chooseFuryButton.onClick.AddListener(ChooseFuryButtonChoiceHandler);

      _characterClass = Globals.CharacterClassesDatabase.GetCharacterClass(characterClassType);

      // Unlocks indices below furiesCount; with furiesCount 2 and four buttons, 0 and 1 are
      // unlocked and 2 and 3 are locked.
      for (int i = 0; i < _buttonsList.Count; ++i)
        SetupButton(i, i < furiesCount);

      int lastFury = Menu.ClientProfileSession.GetLastUsedFuryFor(characterClassType);
      // Falls back to the first fury when the stored one is not among the unlocked ones.
      if (lastFury >= furiesCount)
        lastFury = 0;

      _selectedFury = null;
      EnsureFuryDefaultSelection(lastFury);

      // Converts 15 s to 15000 ms and adds it to the current time in milliseconds.
      _endFuryChoiceTimeout = (long)( EndFuryChoiceTime * TimeSpan.TicksPerSecond ) / TimeSpan.TicksPerMillisecond
        + DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
      _progressBar.SetPercent(1.0f);

      // The tutorial appears only on the first fury choice; the container grows by the tutorial's
      // height, and StopFuryChoice restores the base height.
      if (! Menu.ClientProfileSession.HasSeenFuryChoice)
      {
        DisplayTutorialText();
        Menu.ClientProfileSession.HasSeenFuryChoice = true;
      }
    }

    private void ChooseFuryButtonChoiceHandler()
    {
      SoundManager.Instance.PlaySound(GameSound.FurySelectionScreenFuryValidation);
      EndFuryChoice();
    }

    private void SetupButton(int buttonIdx, bool interactable)
    {
      if (buttonIdx >= _buttonsList.Count)
      {
        Debug.LogWarning("FuryModule - Attempt to setup a button of invalid idx: " + buttonIdx);
        return;
      }

      // Entries that are not FuryButton are skipped without a warning.
      FuryButton btn = _buttonsList[buttonIdx] as FuryButton;
      if (btn == null)
        return;

      var button = btn.GetComponent<Button>();
      if (button != null)
      {
        Sprite sprite = AssetLoadingUtilities.LoadClassFurySprite(_characterClass.Class, buttonIdx);
        btn.SetCharacterSprite(sprite);

        int furyCardIndex = _characterClass.GetFuryCardIndex(buttonIdx);
        // An index of -1 means the fury has no card, so a locked button then gets no press
        // handlers.
        CardHolder card = furyCardIndex != -1 ? Globals.CardsDatabase.FindCard(furyCardIndex) : null;
        if (interactable)
        {
          btn.Unlock();
          // The lambda captures this button's own card and index.
          button.onClick.AddListener(() => FuryButtonHandler(card, buttonIdx));
        }
        else
        {
          btn.Lock();
          if (card != null)
          {
            // Holding a locked button previews its fury and unlock level; releasing it restores
            // the selected fury's text.
            btn.LockDownEvent.AddListener(()=>LockFuryDownHandler(card, buttonIdx));
            btn.LockUpEvent.AddListener(LockFuryUpHandler);
          }
        }
      }
    }

    public void StopFuryChoice()
    {
      _endFuryChoiceTimeout = -1;
      _endFuryChoiceAction = null;
      _container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _containerBaseHeight);
      gameObject.SetActive(false);
    }

    private void DisplayTutorialText()
    {
      _tutorialTextRect.gameObject.SetActive(true);
      _container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
        _container.sizeDelta.y + _tutorialTextRect.sizeDelta.y);
    }

    private void FuryButtonHandler(CardHolder furyCard, int furyIdx)
    {
      SelectFury(furyCard, furyIdx);
      SoundManager.Instance.PlaySound(GameSound.FurySelectionScreenFurySelection);
    }

    private void LockFuryDownHandler(CardHolder furyCard, int furyIdx)
    {
      ShowFuryInfo(furyCard);

      var unlockingLevel = Globals.CharacterClassesDatabase.GetUnlockingLevel(furyIdx);
      // The unlock hint is shown only for levels of 50 or below.
      if (unlockingLevel <= 50)
      {
        _furyLockedText.text = Strings.GetFormat(StringID.TOOLTIP_FURY_UNLOCK, unlockingLevel.ToString());
        _furyLockedText.gameObject.SetActive(true);
      }
    }

    private void LockFuryUpHandler()
    {
      ShowFuryInfo(_selectedFury);
      _furyLockedText.gameObject.SetActive(false);
    }

    private void SelectFury(CardHolder furyCard, int furyIdx)
    {
      _selectedFury = furyCard;
      _selectedFuryIdx = furyIdx;
      ShowFuryInfo(furyCard);
    }

    private void ShowFuryInfo(CardHolder furyCard)
    {
      _selectedFuryTitle.text = furyCard.Name;
      _selectedFuryDescription.text = furyCard.CardDescription; 
    }

    private void EnsureFuryDefaultSelection(int lastUsedFury)
    {
      // Display nulls _selectedFury first, so a default is always chosen there.
      if (_selectedFury != null)
        return;

      int furyCardIndex = _characterClass.GetFuryCardIndex(lastUsedFury);
      CardHolder card = Globals.CardsDatabase.FindCard(furyCardIndex);

      SelectFury(card, lastUsedFury);
      SelectButton(lastUsedFury);
    }

    private void EndFuryChoice()
    {
      NetworkGateway gateway = NetworkGatewayManager.Default;
      if (gateway == null)
      {
        _endFuryErrorAction?.Invoke();
        _endFuryErrorAction = null;
        return;
      }

      if (_endFuryChoiceAction != null)
      {
        // Clearing the deadline stops Update from calling this again, and hiding the button blocks
        // a second press.
        _endFuryChoiceTimeout = -1;
        _endFuryChoiceTimerText.text = Strings.Get(StringID.FURY_SCREEN_STARTING);
        _chooseFuryButton.gameObject.SetActive(false);

        var cmd = new SelectFuryCommand()
        {
          Receiver = ActorType.Server,
          Sender = Menu.DetermineHostedPlayer(),
          FuryCardIndex = _selectedFury.DatabaseId
        };

        gateway.Send(cmd);

        Menu.ClientProfileSession.SetLastUsedFury(_selectedFuryIdx, _characterClass.Class);

        _endFuryChoiceAction();
        // Nulling the callback makes later calls send nothing.
        _endFuryChoiceAction = null;
      }
    }
  }
}
