/*
 * Holds one player's cards during a game: a draw pile, a hand, a wound pile, a trash pile, a list
 * of cards being played and three equipment slots (weapon, stance and item), with every created
 * card also kept in one master list. Game actions move cards between these containers and report
 * each move through events. The zone subscribes to cards in slots so it can re-raise their status
 * changes. Subclasses supply drawing and card moves through virtual hooks, and call the protected
 * setup methods to fill and shuffle the draw pile. Durability, fading, activation cost and curse
 * effects only discard cards when the zone is a FullKnowledgeGameZone. Clone makes a deep copy
 * with remapped card references and no listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts
{
	/// <summary>
	/// Abstract base for a player's zone; subclasses override the empty virtual hooks to decide how
	/// drawing, moving and discarding actually happen.
	/// </summary>
	public abstract class GameZone : ICloneable
	{
		#region Variables

		#region Fields

		/// <summary>
		/// Fixed number of slots; CreateSlots fills exactly these three positions and GetSlot
		/// indexes into them.
		/// </summary>
		protected const int SlotCount = 3;

		/// <summary>
		/// Master list of every card this zone created. Piles and slots hold references to these
		/// same objects, and OnAfterClone uses this list to remap them by SessionId.
		/// </summary>
		protected List<Card> _cards = new List<Card>();
		protected List<Card> _drawPile = new List<Card>();
		protected List<Card> _woundPile = new List<Card>();
		protected List<Card> _trashPile = new List<Card>();
		protected List<Card> _hand = new List<Card>();
		/// <summary>
		/// Non-equipment cards played from hand wait here; GetCardOnBoard searches this list after
		/// the slots.
		/// </summary>
		protected List<Card> _beingPlayedCards = new List<Card>();
		/// <summary>
		/// Position 0 holds the weapon slot, 1 the stance slot and 2 the item slot, as set by
		/// CreateSlots.
		/// </summary>
		protected Slot[] _slots = new Slot[SlotCount];
		protected int _handSize = 5;

		protected ActorType _ownerPlayer;
		protected Character _character;

		#region Helpers

		protected CardFactory _cardFactory;
		protected NetworkGateway _networkGateway;
		protected DeckManager _deckManager;

		#endregion
		#region Game Context

		/// <summary>
		/// Has no default value; it must be set through Random before shuffling or before any
		/// random choice, or those calls fail on null.
		/// </summary>
		protected System.Random _rng;
		protected int _initialDeckSize;

		#endregion

		#endregion
		#region Events

		public event EventHandler<CardPlayedArgs> CardPlayed;
		public event EventHandler<CardDrawnArgs> CardDrawn;
		public event EventHandler<CardCrushedArgs> CardCrushed;
		public event EventHandler<CardCycledArgs> CardCycled;
		public event EventHandler<CardDiscardedArgs> CardDiscarded;
		public event EventHandler<CardDestroyedArgs> CardDestroyed;
		public event EventHandler<CardHealedArgs> CardHealed;
		public event EventHandler<CardStatusChangedArgs> CardStatusChanged;
		public event EventHandler<CardRemovedFromBoardArgs> CardRemovedFromBoard;

		public event EventHandler<CardRunningOutOfFadingArgs> CardRunningOutOfFading;
		public event EventHandler<CardRanOutOfFadingArgs> CardRanOutOfFading;
		public event EventHandler<CardFadingUpdatedArgs> CardFadingUpdated;

		public event EventHandler<CardDurabilityUpdatedArgs> CardDurabilityUpdated;

		public event EventHandler<CardPaidAbilityActivatedArgs> CardPaidAbilityActivated;

		public event EventHandler<DrawPileEmptiedArgs> DrawPileEmptied;
		public event EventHandler<GameLostArgs> GameLost;

		/// <summary>
		/// Raised each time a random choice actually consults _rng, and only then.
		/// </summary>
		public event EventHandler RandomnessOccured;

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Rejects any owner other than Player1 or Player2 with an ArgumentException, then builds
		/// the three empty slots.
		/// </summary>
		protected GameZone(int giuid, ActorType owner, Character character, CardFactory cardFactory)
		{
			if (owner != ActorType.Player1 && owner != ActorType.Player2)
			{
				throw new ArgumentException("owner");
			}
			// Both helpers are looked up by the game instance id, so zones of the same game get
			// the same gateway and deck manager.
			_networkGateway = NetworkGatewayManager.GetByGIuid(giuid);
			_deckManager = DeckManager.GetByGIuid(giuid);
			_ownerPlayer = owner;
			_character = character;
			_cardFactory = cardFactory;

			CreateSlots();
		}

		#endregion

		#region Properties

		public System.Random Random
		{
			set { _rng = value; }
		}

		public IEnumerable<Card> DrawPile
		{
			get { return _drawPile; }
		}

		public IEnumerable<Card> Hand
		{
			get { return _hand; }
		}

		public int MaximumHandSize
		{
			get { return _handSize; }
			set { _handSize = value; }
		}

		public IEnumerable<Card> WoundPile
		{
			get { return _woundPile; }
		}

		public IEnumerable<Card> TrashPile
		{
			get { return _trashPile; }
		}

		public IEnumerable<Slot> Slots
		{
			get { return _slots; }
		}

		/// <summary>
		/// Returns null for any pile type not listed here.
		/// </summary>
		protected List<Card> GetCardPile(CardPileType pileType)
		{
			switch (pileType)
			{
				case CardPileType.DrawPile: return _drawPile;
				case CardPileType.Hand: return _hand;
				case CardPileType.TrashPile: return _trashPile;
				case CardPileType.WoundPile: return _woundPile;
				default: return null;
			}
		}

		/// <summary>
		/// Indexes _slots by the enum's integer value. This relies on Weapon, Stance and Item
		/// having the values of the positions CreateSlots gives them. Any other slot type, such as
		/// Any, gives null.
		/// </summary>
		public Slot GetSlot(SlotType _slotType)
		{
			return IsValidSlotType(_slotType) ? _slots[(int)_slotType] : null;
		}

		private bool IsValidSlotType(SlotType _slotType)
		{
			return (_slotType == SlotType.Weapon) || (_slotType == SlotType.Stance) || (_slotType == SlotType.Item);
		}

		/// <summary>
		/// Picks among the empty slots. For example, if the weapon and item slots are empty, _rng
		/// makes a two-way pick. If only the stance slot is empty, Stance is returned without using
		/// _rng. If no slot is free, -1 cast to SlotType is returned.
		/// </summary>
		public SlotType GetRandomFreeSlot()
		{
			// get free slots
			var freeSlots = new List<SlotType>();
			foreach (var slot in _slots)
			{
				if (slot.Card == null)
				{
					freeSlots.Add(slot.Type);
				}
			}

			// randomly select if more than 1 free slot
			if (freeSlots.Count > 1)
			{
				var randomIndex = _rng.Next(freeSlots.Count);
				OnRandomnessOccured();
				return freeSlots[randomIndex];
			}
			// return the only free slot
			if (freeSlots.Count == 1)
			{
				return freeSlots[0];
			}
			// represent a void value
			return (SlotType)(-1);
		}

		public int InitialDeckSize
		{
			get { return _initialDeckSize; }
			set { _initialDeckSize = value; }
		}

		public void SetCharacter(Character character)
		{
			_character = character;
		}

		public void SetNetworkGateway(NetworkGateway gateway)
		{
			_networkGateway = gateway;
		}

		#endregion

		#region Cloneable Implementation

		/// <summary>
		/// MemberwiseClone copies every field, so the clone starts out sharing the original's
		/// lists, slot array and delegates; OnAfterClone, run on the clone, replaces them. _rng,
		/// _character and _networkGateway stay shared with the original.
		/// </summary>
		public object Clone()
		{
			var clone = (GameZone)MemberwiseClone();
			clone.OnAfterClone();
			return clone;
		}

		private void OnAfterClone()
		{
			// reset delegates
			CardPlayed = null;
			CardDrawn = null;
			CardCrushed = null;
			CardCycled = null;
			CardDiscarded = null;
			CardDestroyed = null;
			CardHealed = null;
			CardStatusChanged = null;
			CardRemovedFromBoard = null;
			CardRunningOutOfFading = null;
			CardRanOutOfFading = null;
			CardFadingUpdated = null;
			CardDurabilityUpdated = null;
			CardPaidAbilityActivated = null;
			DrawPileEmptied = null;
			GameLost = null;
			RandomnessOccured = null;

			// regenerate cards
			var initialCardsList = _cards;
			_cards = new List<Card>(initialCardsList.Count);
			foreach (var card in initialCardsList)
			{
				var cardClone = (Card)card.Clone();
				_cards.Add(cardClone);
			}

			// regenerate piles
			_drawPile = RegenerateCardsPile(_drawPile);
			_woundPile = RegenerateCardsPile(_woundPile);
			_trashPile = RegenerateCardsPile(_trashPile);
			_hand = RegenerateCardsPile(_hand);
			_beingPlayedCards = RegenerateCardsPile(_beingPlayedCards);

			// regenerate slots
			var initialSlots = _slots;
			_slots = new Slot[SlotCount];
			CreateSlots();
			foreach (var slot in initialSlots)
			{
				if (slot.Card != null)
				{
					var card = _cards.FirstOrDefault(cardItem => cardItem.SessionId == slot.Card.SessionId);
					GetSlotMatchingCard(card).Card = card;
					RegisterToCardEvents(card);
				}
			}

			// helpers can be null
			_cardFactory = null;
			_deckManager = null;
		}

		/// <summary>
		/// Maps each card of a pile to the clone in _cards with the same SessionId, keeping the
		/// pile's order and count.
		/// </summary>
		private List<Card> RegenerateCardsPile(List<Card> initialPile)
		{
			var cardsPile = new List<Card>(initialPile.Count);
			foreach (var initialCard in initialPile)
			{
				var card = _cards.FirstOrDefault(cardItem => cardItem.SessionId == initialCard.SessionId);
				cardsPile.Add(card);
			}
			return cardsPile;
		}

		#endregion

		#region Setup / Destroy

		public virtual void OnGameStart()
		{
		}

		protected void InitializeDrawPileWithKnownCards()
		{
			InitializeDrawPile(true);
		}

		protected void InitializeDrawPileWithUnknownCards()
		{
			InitializeDrawPile(false);
		}

		/// <summary>
		/// With known cards, one card is created per entry of the owner's deck, each with a fresh
		/// session id and the deck entry's foil flag. With unknown cards, InitialDeckSize
		/// placeholders are created, so InitialDeckSize must be set first. Every card is then
		/// tagged with the owner and appended to both the draw pile and _cards in creation order;
		/// shuffling is a separate call.
		/// </summary>
		private void InitializeDrawPile(bool knownCards)
		{
			var cards = new List<Card>();
			if (knownCards)
			{
				// depending on the player/bot decks, create the deck
				var deck = _deckManager.GetDeck(_ownerPlayer);
				foreach (var deckCard in deck.Cards.AllCards)
				{
					// create card
					var cardId = _cardFactory.GenerateCardId();
					var card = _cardFactory.GenerateCardFromDb(deckCard.CardId, cardId);
					card.IsFoil = deckCard.IsFoil;
					cards.Add(card);
				}
			}
			else
			{
				// create fake cards as a fixed-size deck
				for (int i = 0; i < InitialDeckSize; i++)
				{
					var cardId = _cardFactory.GenerateCardId();
					var fakeCard = _cardFactory.GenerateUnknownCard(cardId);
					cards.Add(fakeCard);
				}
			}

			// register its owner, fill in the draw pile and collection
			foreach (var card in cards)
			{
				card.RegisterOwner(_ownerPlayer);
				_drawPile.Add(card);
				_cards.Add(card);
			}
		}

		/// <summary>Fisher-Yates shuffle</summary>
		protected void ShuffleDrawPile()
		{
			// Walks from the end: each pass picks an index in [0, lastIndex) and swaps that card
			// into position lastIndex-1. Example with 3 cards: Next(3) picks the card for position
			// 2, then Next(2) picks the card for position 1, and position 0 keeps what is left.
			// RandomnessOccured fires once, and only when there are at least two cards.
			var lastIndex = _drawPile.Count;

			if (lastIndex > 1)
			{
				OnRandomnessOccured();
			}

			while (lastIndex > 1)
			{
				var randomIndex = _rng.Next(lastIndex);
				lastIndex--;
				var tempCard = _drawPile[randomIndex];
				_drawPile[randomIndex] = _drawPile[lastIndex];
				_drawPile[lastIndex] = tempCard;
			}
		}

		/// <summary>
		/// Must run on an allocated _slots array; OnAfterClone calls it again on a new array.
		/// </summary>
		private void CreateSlots()
		{
			_slots[0] = new WeaponSlot();
			_slots[1] = new StanceSlot();
			_slots[2] = new ItemSlot();
		}

		#endregion

		#region Gameplay Actions

		public virtual void DrawCard(DrawGameplayAction drawAction)
		{
		}

		public virtual void PerformActionOnCard(MoveCardGameplayAction action)
		{
		}

		public virtual void DrawSpecificCard(DrawSpecificCardCommand drawCommand)
		{
		}

		/// <summary>
		/// Only an emptied draw pile raises DrawPileEmptied; other piles are ignored here.
		/// </summary>
		public virtual void NotifyPileEmptied(NotifyPileEmptiedCommand pileEmptiedCommand)
		{
			if (pileEmptiedCommand.Pile == CardPileType.DrawPile)
			{
				OnDrawPileEmptied(new DrawPileEmptiedArgs
				{
					EventActor = _ownerPlayer
				});
			}
		}

		public virtual void GainKnowledge(GainKnowledgeCommand gainKnowledgeCommand)
		{
		}

		public virtual void Reroll(List<int> rerolledCardsId)
		{
		}

		#endregion

		#region Card Events Registering and Handling

		/// <summary>
		/// Subscribes the zone so CardStatusChangedHandler re-raises the card's status changes.
		/// PlayCard and OnAfterClone call this when a card enters a slot, and
		/// PerformActionOnCardInSlot unsubscribes the card when it leaves.
		/// </summary>
		public virtual void RegisterToCardEvents(Card card)
		{
			card.CardStatusChanged += CardStatusChangedHandler;
		}

		public virtual void UnregisterToCardEvents(Card card)
		{
			card.CardStatusChanged -= CardStatusChangedHandler;
		}

		#endregion

		#region Game Triggers

		/// <summary>
		/// Does nothing if the card is not in hand. The order of steps matters: the card leaves the
		/// hand, the old slot card is crushed, then the new card is placed, subscribed and told it
		/// is about to be played. CardPlayed is raised next, and OnCardBeingPlayed runs last, so
		/// CardPlayed listeners already see the card in its slot.
		/// </summary>
		public void PlayCard(Character character, int cardId, bool free)
		{
			// get card
			var card = _hand.Find(c => c.SessionId == cardId);
			if (card == null) { return; }

			// set visible property : a card is still hidden if it's a trap or unknown
			card.FaceDown = card.IsTrap || card.IsUnknown;

			// consume mana according to card cost
			if (!free)
			{
				// The hand modifier is added to the base cost. Example: a base cost of 4 with a
				// modifier of -1 consumes 3 energy.
				var manaCost = card.CardInfo.ManaCost + character.GetCurrentCardCostModificator(card.CardType);
				character.ConsumeEnergy(manaCost);
			}

			// depending on the type, play the card
			var matchingSlot = GetSlotMatchingCard(card);
			Card previousCardInSlot = null;

			_hand.Remove(card);
			if (card.IsEquipment)
			{
				// if the slot is already filled, crush a card on it
				previousCardInSlot = CrushCardInSlot(character, matchingSlot);

				// put in the board zone : put in slot, register to events
				matchingSlot.Card = card;
				RegisterToCardEvents(card);

				card.OnCardAboutToBePlayed();
			}
			else
			{
				// put in a stack "being played"
				_beingPlayedCards.Add(card);
			}

			OnCardPlayed(new CardPlayedArgs
			{
				EventActor = _ownerPlayer,
				Card = card,
				Slot = matchingSlot,
				CrushedCard = previousCardInSlot
			});

			if (card.IsEquipment)
			{
				card.OnCardBeingPlayed();
			}

			// Special cards go on to the wound pile after CardPlayed, followed by a
			// removed-from-board event.
			if (card.IsSpecial)
			{
				// put in wound pile
				_beingPlayedCards.Remove(card);
				_woundPile.Add(card);
				OnCardRemovedFromBoard(new CardRemovedFromBoardArgs
				{
					EventActor = _ownerPlayer,
					Card = card,
					Slot = matchingSlot,
					WasFaceDownBeforeLeaving = card.FaceDown
				});
			}
		}

		/// <summary>
		/// CardCrushed fires while the old card is still in the slot. The card is then discarded to
		/// the wound pile with its own events. Returns the old card, or null if the slot was empty.
		/// </summary>
		private Card CrushCardInSlot(Character character, Slot slot)
		{
			var crushedCard = slot.Card;

			if (crushedCard != null)
			{
				OnCardCrushed(new CardCrushedArgs
				{
					EventActor = _ownerPlayer,
					Card = slot.Card,
					Slot = slot
				});

				PerformActionOnCardInSlot(slot, MoveCardType.Discard, CardMoveCause.Unspecified);
			}

			return crushedCard;
		}

		/// <summary>
		/// Finds the card by session id through GetCardInHand and appends it to the end of the draw
		/// pile without raising any event. Returns false when the hand has no such card.
		/// </summary>
		public bool CycleCardInHand(int cardIndex)
		{
			var card = GetCardInHand(cardIndex);
			if (card == null) { return false; }

			_hand.Remove(card);
			_drawPile.Add(card);

			return true;
		}

		/// <summary>
		/// Empties the slot and puts the card in the pile for the operation: Cycle goes to the draw
		/// pile, Discard to the wound pile and Destroy to the trash pile. Any operation not listed
		/// also goes to the draw pile. The card is then unsubscribed, and CardRemovedFromBoard is
		/// raised before the operation's own event. An empty slot returns null and raises nothing.
		/// </summary>
		protected Card PerformActionOnCardInSlot(Slot slot, MoveCardType operation, CardMoveCause cause)
		{
			var card = slot.Card;
			if (card == null) { return null; }

			slot.Card = null;

			var impactedPile = _drawPile;
			switch (operation)
			{
				case MoveCardType.Cycle:	 impactedPile = _drawPile;  break;
				case MoveCardType.Discard:	 impactedPile = _woundPile; break;
				case MoveCardType.Destroy:	 impactedPile = _trashPile; break;
			}
			impactedPile.Add(card);
			UnregisterToCardEvents(card);

			OnCardRemovedFromBoard(new CardRemovedFromBoardArgs
			{
				EventActor = _ownerPlayer,
				Card = card,
				Slot = slot,
				WasFaceDownBeforeLeaving = card.FaceDown
			});

			switch (operation)
			{
				case MoveCardType.Cycle:
					OnCardCycled(new CardCycledFromSlotArgs
					{
						EventActor = _ownerPlayer,
						Card = card,
						Slot = slot,
						CycleCause = cause
					});
					break;

				case MoveCardType.Discard:
					OnCardDiscarded(new CardDiscardedFromSlotArgs
					{
						EventActor = _ownerPlayer,
						Card = card,
						Slot = slot
					});
					break;

				case MoveCardType.Destroy:
					OnCardDestroyed(new CardDestroyedArgs
					{
						EventActor = _ownerPlayer,
						Card = card,
						DestructionCause = cause
					});
					break;
			}

			return card;
		}

		/// <summary>
		/// Slot types that GetSlot rejects are ignored.
		/// </summary>
		public void PerformActionOnCardInSlot(SlotType slotType, MoveCardType operation, CardMoveCause cause)
		{
			var slot = GetSlot(slotType);
			if (slot != null)
			{
				PerformActionOnCardInSlot(slot, operation, cause);
			}
		}

		public void StopBeingActive()
		{
			OnStopBeingActive();
		}

		protected virtual void OnStopBeingActive()
		{
		}

		#endregion

		#region Game Queries

		/// <summary>
		/// Cards that would fumble on equip are left out. Each remaining card is compared using the
		/// clamped cost from GetCardCost. Example: with 2 energy, cards costing 1, 2 and 3 yield
		/// the first two.
		/// </summary>
		public IEnumerable<Card> GetPlayableCards(GameSession gameSession, Character character)
		{
			var playableCards = new List<Card>();
			var currentEnergy = character.CurrentEnergy;
			foreach (var card in _hand)
			{
				// when a card can fumble, don't allow card play to give a chance to cancel its play
				if (card.WillFumbleOnEquip(gameSession))
				{
					continue;
				}

				int modifiedCost = GetCardCost(card, character);
				bool isEnough = modifiedCost <= currentEnergy;
				if (isEnough)
				{
					playableCards.Add(card);
				}
			}
			return playableCards;
		}

		/// <summary>
		/// The character's modifier applies only while the card is in hand; cards elsewhere use
		/// their base cost. The result is never negative: a base of 2 with a modifier of -3 gives
		/// 0.
		/// </summary>
		public int GetCardCost(Card card, Character character)
		{
			var cost = card.CardInfo.ManaCost;
			if (_hand.Contains(card))
			{
				int modifier = character.GetCurrentCardCostModificator(card.CardType);
				cost += modifier;
			}
			return Math.Max(cost, 0);
		}

		/// <summary>
		/// Pay cards consume their current activation cost, then raise it, and CheckActivationCost
		/// may discard them. Durability cards lose one use through ModifyDurability, which may
		/// discard them at zero. Other activation types skip straight to the curse check. Unknown
		/// ids do nothing.
		/// </summary>
		public void LaunchPayableAbility(Character character, int cardId)
		{
			// get card
			var card = GetCardOnBoard(cardId);
			if (card == null) { return; }

			// save if it's cursed
			var isCursed = card.IsCursed;

			// retrieve slot even if the card is not in it (cursed status)
			var slot = GetSlotHoldingThisCard(card);

			// consume mana according to card cost
			switch (card.CardInfo.ActivationType)
			{
				case CardActivationType.Pay:
					character.ConsumeEnergy(card.GetActivationCost());
					card.OnPayActivation();
					card.IncreaseActivationCost();
					OnCardPaidAbilityActivated(new CardPaidAbilityActivatedArgs
					{
						EventActor = _ownerPlayer,
						Card = card,
						Slot = slot
					});
					CheckActivationCost(card);
					break;

				case CardActivationType.Durability:
					card.OnUseActivation();
					OnCardPaidAbilityActivated(new CardPaidAbilityActivatedArgs
					{
						EventActor = _ownerPlayer,
						Card = card,
						Slot = slot
					});
					ModifyDurability(card, -1);
					break;
			}

			// if the card was cursed, add effect at the end of action
			if (isCursed && this is FullKnowledgeGameZone)
			{
				GenerateCurseEffect();
			}
		}

		public void GenerateCurseEffect()
		{
			DiscardRandomCardFromHand();
		}

		/// <summary>
		/// Builds a one-card random move from Hand to WoundPile for this owner and runs it through
		/// DrawCard. The base DrawCard is empty, so the discard only happens in a subclass that
		/// overrides it.
		/// </summary>
		private void DiscardRandomCardFromHand()
		{
			var query = new DrawGameplayActionHolder
			{
				TargetPlayer = PlayerType.Player,
				Count = 1,
				FromPile = CardPileType.Hand,
				ToPile = CardPileType.WoundPile,
				CardType = CardType.Any,
				AtRandom = true
			};
			var drawAction = new DrawGameplayAction { TargetActor = _ownerPlayer };
			drawAction.ResolveInfos(query);
			DrawCard(drawAction);
		}

		/// <summary>
		/// Slots are searched first, then the cards being played; returns null if neither holds the
		/// id.
		/// </summary>
		public Card GetCardOnBoard(int id)
		{
			var card = _slots.Where(slot => slot.Card != null && slot.Card.SessionId == id)
							 .Select(slot => slot.Card)
							 .FirstOrDefault();
			if (card == null)
			{
				card = _beingPlayedCards.Find(c => c.SessionId == id);
			}
			return card;
		}

		public Card GetCardInSlot(SlotType slotType)
		{
			var slot = GetSlot(slotType);
			return slot != null ? slot.Card : null;
		}

		public Card GetCardInHand(int id)
		{
			return _hand.Find(card => card.SessionId == id);
		}

		/// <summary>
		/// Lazy query over the slot array, so each enumeration reflects the slots as they are at
		/// that moment.
		/// </summary>
		public IEnumerable<Card> GetEquipedCards()
		{
			var cards = _slots.Where(slot => slot.IsHoldingCard)
							  .Select(slot => slot.Card);
			return cards;
		}

		public IEnumerable<Card> GetCardsBeingPlayed()
		{
			return _beingPlayedCards;
		}

		public IEnumerable<Card> GetAllCardOnBoard()
		{
			return GetEquipedCards().Concat(GetCardsBeingPlayed());
		}

		/// <summary>
		/// Face-down cards, frozen cards and cards without a damage modifier action contribute
		/// nothing. Every other equipped card adds the actions its own condition check accepts for
		/// these inputs.
		/// </summary>
		public IEnumerable<GameplayAction> GetEquipedAuraActionsActivatedBy(PlayerType player, CardType cardType, DamageType damageType, AttackFlags attackFlags)
		{
			var auraActions = new List<GameplayAction>();
			var cardsWithTrigger = GetEquipedCards();
			foreach (var card in cardsWithTrigger)
			{
				// check if should be triggered
				if (card.FaceDown || card.IsFrozen || !card.HasADamageModifierAction()) { continue; }

				// check if condition is fulfilled
				var cardActions = card.GetAuraActionsActivatedBy(player, cardType, damageType, attackFlags);
				auraActions.AddRange(cardActions);
			}
			return auraActions;
		}

		/// <summary>
		/// Compares by reference and returns null when no slot holds the card.
		/// </summary>
		public Slot GetSlotHoldingThisCard(Card card)
		{
			return _slots.FirstOrDefault(slot => slot.Card == card);
		}

		/// <summary>
		/// True only when all three slots hold a card.
		/// </summary>
		public bool IsFuryUnleashable()
		{
			return _slots.All(slot => slot.IsHoldingCard);
		}

		public virtual void DiscardSlotCard(SlotType slotType, CardMoveCause cause)
		{
		}

		public virtual void DiscardWeakestCard(CardMoveCause cause)
		{
		}

		#region Card Pile Actions

		/// <summary>
		/// Chooses at most one event from the pair of piles, tested in order. Examples: WoundPile
		/// to Hand is a draw, WoundPile to DrawPile is a heal, Hand to WoundPile is a discard, and
		/// any pile to TrashPile is a destroy. Pairs matching none of these, such as Hand to Hand
		/// or TrashPile to Hand, raise nothing.
		/// </summary>
		protected void GenerateAppropriateEvent(CardPileType sourcePile, CardPileType destinationPile, Card card, CardMoveCause cause)
		{
			if (IsADrawAction(sourcePile, destinationPile))
			{
				OnCardDrawn(new CardDrawnArgs
				{
					EventActor = _ownerPlayer,
					Card = card,
					Source = sourcePile
				});
			}
			else if (IsACycleAction(sourcePile, destinationPile))
			{
				OnCardCycled(new CardCycledFromPileArgs
				{
					EventActor = _ownerPlayer,
					Card = card,
					Pile = sourcePile
				});
			}
			else if (IsADiscardAction(sourcePile, destinationPile))
			{
				OnCardDiscarded(new CardDiscardedFromPileArgs
				{
					EventActor = _ownerPlayer,
					Card = card,
					Pile = sourcePile
				});
			}
			else if (IsADestroyAction(sourcePile, destinationPile))
			{
				OnCardDestroyed(new CardDestroyedArgs
				{
					EventActor = _ownerPlayer,
					Card = card,
					DestructionCause = cause
				});
			}
			else if (IsAHealAction(sourcePile, destinationPile))
			{
				OnCardHealed(new CardHealedArgs
				{
					EventActor = _ownerPlayer,
					Card = card,
				});
			}
		}

		#endregion
		#region Card Slot Actions

		public bool HasEquipedCardOfSpecifiedTypeWithoutStatus(CardType type, CardStatus status)
		{
			var potentialCards = _slots.Select(slot => slot.Card)
									   .Where(card => card != null)
									   .Where(card => card.IsOfGivenTypeAndWithoutStatus(type, status));
			return potentialCards.Any();
		}

		public bool HasEquipedCardInSpecifiedSlotWithoutAbility(SlotType slotTpe, CardAbilities ability)
		{
			var card = GetCardInSlot(slotTpe);
			return card != null && !card.HasCardAbility(ability);
		}

		public void ModifyDurability(SlotType slotType, int value)
		{
			// The cards are listed before the loop, so discards made by ModifyDurability do not
			// change which cards are processed.
			var potentialCards = GetEquipedCardsInSpecifiedSlotWithDurability(slotType).ToList();
			foreach (var card in potentialCards)
			{
				ModifyDurability(card, value);
			}
		}

		/// <summary>
		/// A zero change does nothing and raises no event. The slot is looked up before the change
		/// so the event can carry it. When no uses remain, a FullKnowledgeGameZone discards the
		/// card; other zones keep it.
		/// </summary>
		public void ModifyDurability(Card card, int value)
		{
			if (card == null) { return; }

			if (value == 0) { return; }

			var slot = GetSlotHoldingThisCard(card);
			card.ModifyDurability(value);
			OnCardDurabilityUpdated(new CardDurabilityUpdatedArgs
			{
				Card = card,
				Slot = slot
			});

			if (card.GetRemainingUsagesCount() == 0)
			{
				var gameZone = this as FullKnowledgeGameZone;
				if (gameZone != null)
				{
					gameZone.DiscardCard(card);
				}
			}
		}

		public bool HasEquipedCardInSpecifiedSlotWithDurability(SlotType slotType)
		{
			var potentialCards = GetEquipedCardsInSpecifiedSlotWithDurability(slotType);
			return potentialCards.Any();
		}

		/// <summary>
		/// SlotType.Any matches every slot.
		/// </summary>
		private IEnumerable<Card> GetEquipedCardsInSpecifiedSlotWithDurability(SlotType slotType)
		{
			return _slots.Where(slot => slotType == SlotType.Any || slot.Type == slotType)
						 .Select(slot => slot.Card)
						 .Where(card => card != null)
						 .Where(card => card.IsCardWithLimitedDurability());
		}

		private void CheckActivationCost(Card card)
		{
			if (card == null) { return; }

			// The card is discarded only when the cost exceeds 10: a cost of 10 keeps it, a cost
			// of 11 discards it.
			if (card.GetActivationCost() > 10)
			{
				var gameZone = this as FullKnowledgeGameZone;
				if (gameZone != null)
				{
					gameZone.DiscardCard(card);
				}
			}
		}

		public void ModifyFading(SlotType slotType, int value)
		{
			var potentialCards = GetEquipedCardsInSpecifiedSlotWithFading(slotType).ToList();
			foreach (var card in potentialCards)
			{
				ModifyFading(card, value);
			}
		}

		/// <summary>
		/// Non-fading cards and zero changes are ignored. The running-out warning is raised before
		/// the change; the change and an update event follow. If fading reaches 0, the ran-out
		/// event fires and a FullKnowledgeGameZone discards the card.
		/// </summary>
		private void ModifyFading(Card card, int value)
		{
			if (card == null) { return; }

			if (!card.IsFadingCard()) { return; }

			if (value == 0) { return; }

			var slot = GetSlotHoldingThisCard(card);

			// early event if card has one alive
			if (card.IsAboutToLoseLastFading(value))
			{
				OnCardRunningOutOfFading(new CardRunningOutOfFadingArgs
				{
					Card = card,
					Slot = slot
				});
			}

			// process change
			card.ModifyFading(value);
			OnCardFadingUpdated(new CardFadingUpdatedArgs
			{
				Card = card,
				Slot = slot
			});

			// if card has no more fading
			if (card.GetCurrentFading() == 0)
			{
				OnCardRanOutOfFading(new CardRanOutOfFadingArgs
				{
					Card = card,
					Slot = slot
				});

				var gameZone = this as FullKnowledgeGameZone;
				if (gameZone != null)
				{
					gameZone.DiscardCard(card);
				}
			}
		}

		public bool HasEquipedCardInSpecifiedSlotWithFading(SlotType slotType)
		{
			var potentialCards = GetEquipedCardsInSpecifiedSlotWithFading(slotType);
			return potentialCards.Any();
		}

		private IEnumerable<Card> GetEquipedCardsInSpecifiedSlotWithFading(SlotType slotType)
		{
			return _slots.Where(slot => slotType == SlotType.Any || slot.Type == slotType)
						 .Select(slot => slot.Card)
						 .Where(card => card != null)
						 .Where(card => card.IsFadingCard());
		}

		/// <summary>
		/// SlotType.Any means any slot holds a card.
		/// </summary>
		public bool HasCardInSlot(SlotType slotType)
		{
			return slotType == SlotType.Any ? _slots.Any(slot => slot.Card != null) : GetCardInSlot(slotType) != null;
		}

		/// <summary>
		/// With two or more candidates, one is chosen by shuffling with _rng and RandomnessOccured
		/// fires. A single candidate is returned without randomness, and none gives null.
		/// </summary>
		public Card GetEquipedCardOfSpecifiedTypeWithoutStatus(CardType type, CardStatus status)
		{
			var eligibleCards = _slots.Select(slot => slot.Card)
									  .Where(card => card != null)
									  .Where(card => card.IsOfGivenTypeAndWithoutStatus(type, status))
									  .ToList();

			if (eligibleCards.Count > 1)
			{
				OnRandomnessOccured();
				return eligibleCards.ShuffleWith(_rng).First();
			}
			if (eligibleCards.Count == 1)
			{
				return eligibleCards.First();
			}
			return null;
		}

		/// <summary>
		/// Adds the status to one eligible equipped card, chosen at random if there are several.
		/// For an owner other than Server, it sends all players a status-added notice naming the
		/// owner as target. Nothing happens if no card qualifies.
		/// </summary>
		public void ExecuteCardStatusGameplayAction(CardStatusGameplayAction action)
		{
			var card = GetEquipedCardOfSpecifiedTypeWithoutStatus(action.CardType, action.Status);
			if (card == null) { return; }

			card.AddStatus(action.Status);

			if (_ownerPlayer != ActorType.Server)
			{
				var command = new NotifyCardStatusModificationCommand
				{
					Sender = ActorType.Server,
					Receiver = ActorType.AllPlayers,
					ActualTargetPlayer = _ownerPlayer,
					CardId = card.SessionId,
					Status = action.Status,
					StatusOperation = CardStatusOperation.Add
				};
				_networkGateway.Send(command);
			}
		}

		#endregion
		#region Helpers

		private static bool IsADrawAction(CardPileType sourcePile, CardPileType destinationpile)
		{
			return (destinationpile == CardPileType.Hand) && (sourcePile == CardPileType.DrawPile || sourcePile == CardPileType.WoundPile);
		}

		private static bool IsACycleAction(CardPileType sourcePile, CardPileType destinationpile)
		{
			return (destinationpile == CardPileType.DrawPile) && (sourcePile == CardPileType.DrawPile || sourcePile == CardPileType.Hand);
		}

		private static bool IsADiscardAction(CardPileType sourcePile, CardPileType destinationpile)
		{
			return (destinationpile == CardPileType.WoundPile) && (sourcePile == CardPileType.DrawPile || sourcePile == CardPileType.Hand);
		}

		/// <summary>
		/// Depends only on the destination, so moving any pile into the trash counts as a destroy.
		/// </summary>
		private static bool IsADestroyAction(CardPileType sourcePile, CardPileType destinationpile)
		{
			return destinationpile == CardPileType.TrashPile;
		}

		private static bool IsAHealAction(CardPileType sourcePile, CardPileType destinationpile)
		{
			return (destinationpile == CardPileType.DrawPile) && (sourcePile == CardPileType.WoundPile);
		}

		#endregion
		#region Turn Management

		/// <summary>
		/// Runs in this order each turn: heaviness is removed, fading drops by one (which may
		/// discard cards), then activation and triggered flags are reset.
		/// </summary>
		public void OnTurnStart()
		{
			RemoveCardInSlotsHeaviness();
			DecreaseCardInSlotsFading();
			ResetCardInSlotsActivation();
		}

		/// <summary>
		/// Frozen and Cursed statuses on equipped cards clear when the opponent's turn starts.
		/// </summary>
		public void OnOpponentTurnStart()
		{
			RemoveCardInSlotsStatus();
		}

		private void RemoveCardInSlotsHeaviness()
		{
			var equipedCards = _slots.Select(slot => slot.Card)
									 .Where(card => card != null);
			foreach (var card in equipedCards)
			{
				card.RemoveHeaviness();
			}
		}

		private void RemoveCardInSlotsStatus()
		{
			var equipedCards = _slots.Select(slot => slot.Card)
									 .Where(card => card != null);
			foreach (var card in equipedCards)
			{
				card.RemoveStatus(CardStatus.Frozen);
				card.RemoveStatus(CardStatus.Cursed);
			}
		}

		private void DecreaseCardInSlotsFading()
		{
			var holdingSlots = _slots.Where(slot => slot.IsHoldingCard);
			foreach (var slot in holdingSlots)
			{
				// ModifyFading skips cards without fading, so every occupied slot can be passed
				// here.
				ModifyFading(slot.Card, -1);
			}
		}

		private void ResetCardInSlotsActivation()
		{
			var equipedCards = _slots.Select(slot => slot.Card)
									 .Where(card => card != null);
			foreach (var card in equipedCards)
			{
				card.ResetActivation();
				card.ResetTriggeredFlag();
			}
		}

		#endregion
		#region Slot Management

		/// <summary>
		/// The face-down check comes before the unknown check, so a face-down unknown card still
		/// gets the item slot. A face-up unknown card, or a card type with no slot, gives null.
		/// </summary>
		public Slot GetSlotMatchingCard(Card card)
		{
			if (card == null)
			{
				return null;
			}
			if (card.FaceDown)
			{
				return GetSlot(SlotType.Item);
			}
			if (card.IsUnknown)
			{
				return null;
			}

			var cardSlot = GetSlotTypeMatchingCardType(card.CardType);
			return cardSlot == SlotType.Any ? null : GetSlot(cardSlot);
		}

		public Card GetEquipedCardOfType(CardType cardType)
		{
			// Card types without a slot map to Any, which GetSlot rejects, so the result is null.
			var cardSlot = GetSlotTypeMatchingCardType(cardType);
			return GetCardInSlot(cardSlot);
		}

		private SlotType GetSlotTypeMatchingCardType(CardType cardType)
		{
			switch (cardType)
			{
				case CardType.Weapon:	return SlotType.Weapon;
				case CardType.Stance:	return SlotType.Stance;
				case CardType.Item:		return SlotType.Item;
			}
			return SlotType.Any;
		}

		#endregion

		#region Status

		public bool IsCardStatusOnBoard(CardStatus status)
		{
			return Slots.Any(slot => slot.Card != null && slot.Card.HasStatus(status));
		}

		#endregion
		#region Card Event Handling

		/// <summary>
		/// Forwards a status change of a card on the board to the listeners of this zone.
		/// </summary>
		protected void CardStatusChangedHandler(object sender, CardStatusChangedArgs e)
		{
			OnCardStatusChanged(e);
		}

		#endregion

		#endregion
		#region Event Firing

		protected virtual void OnCardPlayed(CardPlayedArgs e)
		{
			// The handler is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot lead to invoking null. Every raiser below uses the
			// same pattern.
			var handler = CardPlayed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardDrawn(CardDrawnArgs e)
		{
			var handler = CardDrawn;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardCrushed(CardCrushedArgs e)
		{
			var handler = CardCrushed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardCycled(CardCycledArgs e)
		{
			var handler = CardCycled;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardDiscarded(CardDiscardedArgs e)
		{
			var handler = CardDiscarded;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardDestroyed(CardDestroyedArgs e)
		{
			var handler = CardDestroyed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardHealed(CardHealedArgs e)
		{
			var handler = CardHealed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardStatusChanged(CardStatusChangedArgs e)
		{
			var handler = CardStatusChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardRemovedFromBoard(CardRemovedFromBoardArgs e)
		{
			var handler = CardRemovedFromBoard;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardRunningOutOfFading(CardRunningOutOfFadingArgs e)
		{
			var handler = CardRunningOutOfFading;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardRanOutOfFading(CardRanOutOfFadingArgs e)
		{
			var handler = CardRanOutOfFading;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardFadingUpdated(CardFadingUpdatedArgs e)
		{
			var handler = CardFadingUpdated;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardDurabilityUpdated(CardDurabilityUpdatedArgs e)
		{
			var handler = CardDurabilityUpdated;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnCardPaidAbilityActivated(CardPaidAbilityActivatedArgs e)
		{
			var handler = CardPaidAbilityActivated;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnDrawPileEmptied(DrawPileEmptiedArgs e)
		{
			var handler = DrawPileEmptied;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnGameLost(GameLostArgs e)
		{
			var handler = GameLost;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnRandomnessOccured()
		{
			var handler = RandomnessOccured;
			if (handler != null)
			{
				// This event carries null as its event data.
				handler(this, null);
			}
		}

		#endregion
	}
}
