/*
 * Owns the 3D card visuals of a session: the hand, mulligan and wound piles bound in the
 * Inspector, two zoomed slot cards, and reusable cards for the opponent and trap animations.
 * Initialize must run first, because it loads the prefab that every Instantiate call in the class
 * clones and it creates the opponent and trap cards. Hiding the hand and showing a card for
 * discarding complete their GraphicEvent either at once or, through iTween's oncomplete message to
 * HandCardsAnimComplete, when the tween ends. _handCardsOnScreen records whether the hand is
 * shown, so that hiding and showing each shift the pile only once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using TouchScript.Gestures;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
  public class SessionCards : MonoBehaviour
  {
    public GraphicHandPile GraphicHand { get { return _graphicHand; } }

    public GraphicMulliganPile GraphicMulligan { get { return _graphicMulligan; } }

    public GraphicWoundPile GraphicWound { get { return _graphicWound; } }

    public Camera MainCamera { get { return _camera; } }

    #region Public methods

    public void Initialize()
    {
      _graphicCardPrefab = AssetLoadingUtilities.LoadGraphicCard3DPrefab();
      // The hand starts shown; HideHandCards and DisplayHandCardsBack flip this flag.
      _handCardsOnScreen = true;
      InitializeOpponentCard();
      InitializeTrapCard();
    }

    public GraphicCard3d InitializeHandCard(Card logicCard)
    {
      // The card is spawned at (-1000, 0, 0) and then placed by the hand pile; if the 'as' cast
      // yields null, nothing is added and null is returned.
      GraphicCard3d graphicCard = Instantiate(_graphicCardPrefab, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GraphicCard3d;
      if ( graphicCard != null )
      {
        graphicCard.Initialize(logicCard);
        _graphicHand.AddCard(graphicCard);
        _graphicHand.UnZoomCard(graphicCard);
        AnimationEventsHandler.OnHandCardInitialized(graphicCard);
      }
      return graphicCard;
    }

    public IEnumerable<GraphicCard3d> GethandCards()
    {
      return _graphicHand.GraphicCards;
    }

    public GraphicCard3d FindHandCardByDbId(int dbId)
    {
      return _graphicHand.FindCardByDbId(dbId);
    }

    public GraphicCard3d FindHandCard(Card logicCard)
    {
      return _graphicHand.FindCard(logicCard);
    }

    public void InitializeHandWithMulliganCards()
    {
      // Always takes index 0 and relies on RemoveCard shrinking the list; the loop ends once every
      // mulligan card has a matching new hand card and its own object has been destroyed.
      while ( _graphicMulligan.GraphicCards.Count > 0 )
      {
        GraphicCard3d mulliganCard = _graphicMulligan.GraphicCards[0];
        InitializeHandCard(mulliganCard.LogicCard);
        _graphicMulligan.RemoveCard(mulliganCard);
        Destroy(mulliganCard.gameObject);
      }
    }

    public void RemoveHandCard(GraphicCard3d card, bool destroy)
    {
      _graphicHand.RemoveCard(card);
      if ( destroy )
      {
        Destroy(card.gameObject);
      }
      // The remaining hand cards are unzoomed after any removal, whether or not the removed card
      // was destroyed.
      _graphicHand.UnZoomCards();
    }

    public void HighlightPlayableCards(IEnumerable<Card> playableCards)
    {
      // Built into a list once so the sequence is not enumerated again for each hand card; every
      // hand card ends up either highlighted or unlit.
      List<Card> playableCardsList = playableCards.ToList();
      foreach (GraphicCard3d graphicCard in _graphicHand.GraphicCards)
      {
        if ( playableCardsList.Contains(graphicCard.LogicCard) )
        {
          graphicCard.Highlight();
        }
        else
        {
          graphicCard.Unlight();
        }
      }
    }

    public void UnlightHandCards()
    {
      for (int i = 0; i < _graphicHand.GraphicCards.Count; ++i)
      {
        _graphicHand.GraphicCards[i].Unlight();
      }
    }

    public void HideHandCards()
    {
      HideHandCards(null);
    }

    public void HideHandCards(GraphicEvent graphicEvent)
    {
      // When the hand is already hidden nothing moves, but a supplied event is still completed so
      // that whatever waits on it goes on.
      if ( !_handCardsOnScreen )
      {
        if ( graphicEvent != null )
        {
          graphicEvent.OnEventDone();
        }
        return;
      }
      // Vector3.down * 250 moves the pile down 250 units; DisplayHandCardsBack passes -250, and
      // Vector3.down * -250 is an upward move of the same size.
      LaunchHandCardsAnim(_graphicHand.gameObject, HandCardsTranslationValueY, graphicEvent);
      _handCardsOnScreen = false;
    }

    public void DisplayHandCardsBack()
    {
      if ( _handCardsOnScreen )
      {
        return;
      }
      LaunchHandCardsAnim(_graphicHand.gameObject, -250.0f, null);
      _handCardsOnScreen = true;
    }

    public void ShowHandCardForDiscarding(Card logicCard, GraphicEvent graphicEvent)
    {
      GraphicCard3d graphicCard3d = FindHandCard(logicCard);
      if ( graphicCard3d != null )
      {
        graphicCard3d.gameObject.RemoveInteractiveComponents();
        graphicCard3d.gameObject.SetLayerRecursively(10);
        Vector3 moveValue = new Vector3(0, _handCardDiscardedTranslationY, 0);
        // Only the one-second move carries the completion callback, and the half-second rotation
        // to zero ends before it. If the card is not in the hand, the event is completed at once
        // instead.
        Hashtable moveUpParams = iTween.Hash("amount", moveValue, "time", 1f, "oncomplete", "HandCardsAnimComplete", "oncompleteparams", graphicEvent, "oncompletetarget", gameObject);
        iTween.MoveBy(graphicCard3d.gameObject, moveUpParams);
        iTween.RotateTo(graphicCard3d.gameObject, Vector3.zero, 0.5f);
      }
      else
      {
        graphicEvent.OnEventDone();
      }
    }

    public bool IsTouchPointInHandZone(Vector2 touchPoint)
    {
      foreach (RectTransform rectT in _handCardDropZones)
      {
        if ( RectTransformUtility.RectangleContainsScreenPoint(rectT, touchPoint) )
        {
          return true;
        }
      }
      return false;
    }

    void LaunchHandCardsAnim(GameObject gObj, float moveValue, GraphicEvent graphicEvent)
    {
      // oncomplete names a method that iTween sends to oncompletetarget (this component's object),
      // so HandCardsAnimComplete must keep its name; without an event no callback is registered.
      Hashtable animParams = new Hashtable();
      animParams.Add("amount", Vector3.down * moveValue);
      animParams.Add("time", 0.5f);
      if ( graphicEvent != null )
      {
        animParams.Add("oncomplete", "HandCardsAnimComplete");
        animParams.Add("oncompleteparams", graphicEvent);
        animParams.Add("oncompletetarget", gameObject);
      }
      iTween.MoveBy(gObj, animParams);
    }

    void HandCardsAnimComplete(GraphicEvent graphicEvent)
    {
      graphicEvent.OnEventDone();
    }

    #endregion

    #region Wound

    public bool IsWoundPileOpened { get { return _graphicWound.IsOpened; } }

    public bool ToggleWoundPile()
    {
      _graphicWound.Toggle();
      // Hand cards accept input only while the wound pile is closed.
      EnableHandCardsInteractions(!IsWoundPileOpened);
      return IsWoundPileOpened;
    }

    public void ForceCloseWoundPile()
    {
      _graphicWound.ForceClose();
      EnableHandCardsInteractions(true);
    }

    public void AddCardToWoundPile(GraphicCard3d graphicCard)
    {
      _graphicWound.AddCard(graphicCard);
    }

    public bool IsChildOfWoundPile(Transform element)
    {
      return element.IsChildOf(_graphicWound.transform);
    }

    #endregion

    #region Mulligan

    public void InitializeMulliganCards(List<Card> logicCards)
    {
      // Assumes the mulligan pile was empty beforehand: new cards are appended, so index i matches
      // logicCards[i] only when the list started from zero.
      InstantiateMulliganCards(logicCards.Count);
      for (int i = 0; i < logicCards.Count; ++i)
      {
        _graphicMulligan.GraphicCards[i].Initialize(logicCards[i]);
      }
    }

    public void BuildDefaultMulligan(List<Card> logicCards)
    {
      InstantiateMulliganCards(logicCards.Count);
      for (int i = 0; i < logicCards.Count; ++i)
      {
        // Unlike InitializeMulliganCards, this calls SetLogicCard on each card instead of
        // Initialize.
        _graphicMulligan.GraphicCards[i].SetLogicCard(logicCards[i]);
      }
    }

    public void RemoveMulliganInteractions()
    {
      foreach (GraphicCard3d graphicCard in _graphicMulligan.GraphicCards)
      {
        graphicCard.gameObject.RemoveInteractiveComponents();
      }
    }

    public void ActivateMulliganCoverflow()
    {
      // The last mulligan card becomes the focus; with no mulligan cards the index is -1 and the
      // list access throws.
      GraphicCard3d focusCard = _graphicMulligan.GraphicCards[_graphicMulligan.GraphicCards.Count - 1];
      _graphicMulligan.ActivateCoverflow(focusCard);
      foreach (GraphicCard3d card in _graphicMulligan.GraphicCards)
      {
        card.GetComponent<TapGesture>().enabled = true;
      }
    }

    public void RearrangeMulliganCards(GraphicEvent graphicEvent)
    {
      _graphicMulligan.RearrangeCards(graphicEvent);
    }

    public void CloseMulligan()
    {
      _graphicMulligan.ForceClose();
    }

    public void SetMulliganInteractable(bool on)
    {
      _graphicMulligan.SetCoverFlowInteractable(on);
    }

    void InstantiateMulliganCards(int count)
    {
      for (int i = 0; i < count; ++i)
      {
        GraphicCard3d graphicCard = Instantiate(_graphicCardPrefab) as GraphicCard3d;
        _graphicMulligan.AddCard(graphicCard);
        // New mulligan cards start inactive with taps disabled; ActivateMulliganCoverflow turns
        // the taps back on.
        graphicCard.GetComponent<TapGesture>().enabled = false;
        graphicCard.gameObject.SetActive(false);
      }
    }

    #endregion

    #region ZoomedSlot

    public void InitializeZoomedSlotCards()
    {
      _playerZoomedSlotCard = InstantiateZoomedZoneCard(true);
      _opponentZoomedSlotCard = InstantiateZoomedZoneCard(false);
    }

    public void UnzoomSlotCard(bool local)
    {
      GraphicCard3d slotCard = local ? _playerZoomedSlotCard : _opponentZoomedSlotCard;
      // The card is deactivated and cleared but kept, so the next zoom reuses it.
      slotCard.DeactivateCard();
      slotCard.Clear();
    }

    public GraphicCard3d GetZoomedSlotCard(bool local)
    {
      return local ? _playerZoomedSlotCard : _opponentZoomedSlotCard;
    }

    GraphicCard3d InstantiateZoomedZoneCard(bool localPlayer)
    {
      GraphicCard3d graphicCard = Instantiate(_graphicCardPrefab) as GraphicCard3d;
      graphicCard.transform.SetParent(transform);
      // Local position under this object: X depends on the player's side, Y is shared, and Z is
      // -1; the scale is uniform.
      graphicCard.transform.localPosition = new Vector3(localPlayer ? _playerZoomedCardPosX : _opponentZoomedCardPosX, _zoomedCardPosY, -1f);
      graphicCard.transform.localScale = new Vector3(_zoomedCardScale, _zoomedCardScale, _zoomedCardScale);
      graphicCard.gameObject.RemoveInteractiveComponents();
      graphicCard.gameObject.name = localPlayer ? "PlayerSlotCard_Instanciated" : "OpponentSlotCard_Instanciated";
      graphicCard.gameObject.SetActive(false);
      return graphicCard;
    }

    #endregion

    #region OpponentAnimatedCard

    public void LaunchOpponentSmoothZoom(Card logicCard, GraphicEvent graphicEvent)
    {
      LaunchSmoothZoom(_opponentAnimatedCard, logicCard, graphicEvent);
    }

    public void LaunchOpponentCardPlayed(GraphicEvent graphicEvent)
    {
      _opponentAnimatedCard.PlayCardPlayedFx(true, graphicEvent);
    }

    public void LaunchOpponentDiscardAnimation(GraphicEvent graphicEvent)
    {
      _opponentAnimatedCard.LaunchDiscardAnimation(graphicEvent);
    }

    public void ResetOpponentAnimatedCard()
    {
      _opponentAnimatedCard.ResetAnimatedCard();
      _opponentAnimatedCard.Clear();
    }

    void InitializeOpponentCard()
    {
      // Created once and reused: ResetOpponentAnimatedCard clears it between uses instead of
      // destroying it.
      _opponentAnimatedCard = InitializeTempCard(_opponentCardPos, _opponentCardScale);
      if ( _opponentAnimatedCard != null )
      {
        _opponentAnimatedCard.name = "OpponentAnimatedCard_Instantiated";
        _opponentAnimatedCard.gameObject.SetActive(false);
      }
    }

    #endregion

    #region TrapAnimatedCard

    public void LaunchTrapCardSmoothZoom(Card logicCard, GraphicEvent graphicEvent)
    {
      LaunchSmoothZoom(_trapCard, logicCard, graphicEvent);
      // Order matters: the smooth zoom initializes the card first, then the card back is shown and
      // the rarity icon is hidden until LaunchTrapCardReveal turns it on.
      _trapCard.ShowCardBack();
      _trapCard.ShowRarityIcon(false);
    }

    public void LaunchTrapCardReveal(GraphicEvent graphicEvent)
    {
      _trapCard.ShowRarityIcon(true);
      _trapCard.PlayRevealRotation(graphicEvent);
    }

    public void PlayTrapCardPlayed(GraphicEvent graphicEvent)
    {
      _trapCard.PlayCardPlayedFx(true, graphicEvent);
    }

    public void ResetTrapCard()
    {
      _trapCard.ResetAnimatedCard();
      _trapCard.Clear();
    }

    void InitializeTrapCard()
    {
      _trapCard = InitializeTempCard(_trapCardPosition, _trapCardScale);
      if ( _trapCard != null )
      {
        _trapCard.name = "TrapAnimatedCard_Instantiated";
        _trapCard.gameObject.SetActive(false);
      }
    }

    public GraphicCard3d InitializeDiscardedCard(Vector3 position)
    {
      return InitializeTempCard(position, _discardedCardScale);
    }

    #endregion

    GraphicCard3d InitializeTempCard(Vector3 position, float scale)
    {
      // Used for the opponent, trap and discarded cards: each is parented to this object, given a
      // world position and a uniform local scale, and stripped of interactive components.
      // Discarded cards are returned still active.
      GraphicCard3d graphicCard = Instantiate(_graphicCardPrefab);
      if ( graphicCard != null )
      {
        graphicCard.transform.SetParent(transform);
        graphicCard.transform.position = position;
        graphicCard.gameObject.RemoveInteractiveComponents();
        graphicCard.transform.localScale = new Vector3(scale, scale, scale);
      }
      return graphicCard;
    }

    void LaunchSmoothZoom(GraphicCard3d graphicCard, Card logicCard, GraphicEvent graphicEvent)
    {
      graphicCard.Initialize(logicCard);
      graphicCard.LaunchSmoothZoom(graphicEvent);
    }

    public void EnableHandCardsInteractions(bool on)
    {
      EnableCardsInteractions(_graphicHand, on);
    }

    public void EnableMulliganCardsInteractions(bool on)
    {
      EnableCardsInteractions(_graphicMulligan, on);
    }

    void EnableCardsInteractions(GraphicPile pile, bool on)
    {
      for (int i = 0; i < pile.GraphicCards.Count; ++i)
      {
        // Takes any GraphicPile, so the hand and mulligan piles share it; cards are reached by
        // index on each pass.
        pile.GraphicCards[i].EnableInteraction(on);
      }
    }

    public bool IsCardOnScreen(GraphicCard3d graphicCard)
    {
      Vector3 viewportpPos = _camera.WorldToScreenPoint(graphicCard.transform.position);
      // Compares screen pixels with the ScreenUtils size, edges included; for example x = -5 or x
      // = width + 1 returns false.
      if ( viewportpPos.x < 0 || viewportpPos.x > ScreenUtils.ScreenWidth )
      {
        return false;
      }
      if ( viewportpPos.y < 0 || viewportpPos.y > ScreenUtils.ScreenHeight )
      {
        return false;
      }
      return true;
    }

    public void SwitchZoomedLight(bool on)
    {
      _zoomedCardLight.enabled = on;
    }

    #region Editor Bindings

    /// <summary>
    /// Assigned in the Inspector; the three piles hold every hand, mulligan and wound card this
    /// class works with.
    /// </summary>
    [SerializeField] GraphicHandPile _graphicHand;
    [SerializeField] GraphicMulliganPile _graphicMulligan;
    [SerializeField] GraphicWoundPile _graphicWound;
    [SerializeField] List<RectTransform> _handCardDropZones;
    [SerializeField] Camera _camera;
    [SerializeField] Light _zoomedCardLight;

    [SerializeField] float _discardedCardScale;
    [SerializeField] float _opponentCardScale;
    [SerializeField] float _zoomedCardScale;
    [SerializeField] float _zoomedCardPosY;
    [SerializeField] float _playerZoomedCardPosX;
    [SerializeField] float _opponentZoomedCardPosX;
    [SerializeField] Vector3 _opponentCardPos = Vector3.zero;
    [SerializeField] Vector3 _trapCardPosition = Vector3.zero;
    [SerializeField] float _handCardDiscardedTranslationY;
    [SerializeField] float _trapCardScale;

    #endregion

    #region Private

    /// <summary>
    /// Matches the -250 literal in DisplayHandCardsBack; changing one without the other leaves the
    /// hand offset after a hide and show cycle.
    /// </summary>
    const float HandCardsTranslationValueY = 250;

    /// <summary>
    /// Loaded once in Initialize; every Instantiate call in this class clones it.
    /// </summary>
    GraphicCard3d _graphicCardPrefab;
    GraphicCard3d _playerZoomedSlotCard;
    GraphicCard3d _opponentZoomedSlotCard;
    GraphicCard3d _opponentAnimatedCard;
    GraphicCard3d _trapCard;
    bool _handCardsOnScreen;

    #endregion
  }
}
