/*
 * Turns a card's static CardHolder data into a live in-game card that reacts to game events and
 * tracks its own per-play state. ResolveInfos builds one GameplayRule per rule holder, creating
 * its trigger, action, extra actions and optional requirement, and subscribes the card to that
 * rule's TriggerActivated. OnGameEvent passes each event to every rule and raises
 * CardBurnEffectConsumed or CardEffectTriggered from the results. IsCurrentlyActivable, the fading
 * and durability counters, the per-turn usage count and heaviness decide whether a paid or
 * durability ability can be used now. Attack and range come from a base value, or a forced one,
 * plus summed stat modifiers. ResetInternalFlags returns the runtime state to in-hand values, and
 * Clone deep-copies rules and modifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Triggers;

namespace Assets.Scripts
{
	public class Card : IDisposable, ICloneable
	{
		/// <summary>
		/// The session id is stored before ResolveInfos because building rules stamps SessionId
		/// onto damage, attack and stat-modifier actions. The owner is still the enum default at
		/// this point, so RegisterOwner must be called afterwards to pass the real owner to the
		/// rules.
		/// </summary>
		public Card(CardHolder cardDatas, int cardId)
		{
			_sessionId = cardId;
			ResolveInfos(cardDatas);
		}

		#region Events

		public event EventHandler<CardBurnEffectConsumedArgs> CardBurnEffectConsumed;
		public event EventHandler<CardEffectTriggeredArgs> CardEffectTriggered;
		public event EventHandler<CardStatusChangedArgs> CardStatusChanged;
		public event EventHandler<CardModifiedArgs> CardModified;

		#endregion

		#region Properties

		public CardHolder CardInfo { get; set; }
		public List<GameplayRule> Rules { get { return _rules; } }


		public ActorType OwnerPlayer { get { return _ownerPlayer; } }
		public int SessionId { get { return _sessionId; } }
		public int DatabaseId { get { return CardInfo != null ? CardInfo.DatabaseId : -1; } }

		public bool FaceDown { get { return _faceDown; } set { _faceDown = value; } }

		/// <summary>
		/// PlayedTurn stays -1 until the card is played, and ResetInternalFlags sets it back to -1.
		/// Fading and durability reads switch from data values to runtime counters on this flag.
		/// </summary>
		public bool IsInHand { get { return _playedTurn == -1; } }

		public CardType CardType { get { return CardInfo != null ? CardInfo.Type : CardType.Any; } }

		public bool IsFoil { get { return _isFoil; } set { _isFoil = value; } }


		public int ManaCost { get { return CardInfo.ManaCost; } }

		public bool HasBeenTriggeredThisTurn { get { return _hasBeenTriggeredThisTurn; } }


		int _playedTurn = -1;
		public int PlayedTurn { get { return _playedTurn; } set { _playedTurn = value; } }

		#endregion

		#region Methods

		public bool DoesGiveOneTurnTemporaryWeaponBonus()
		{
			// Only cards with exactly one rule qualify. A card with an equip bonus plus any other
			// rule returns false.
			if (Rules.Count == 1)
			{
				var rule = Rules.First();
				if (rule.Trigger is EquipTrigger && rule.Action.DoesGiveOneTurnTemporaryWeaponBonus())
					return true;
			}
			return false;
		}

		public void ResetTriggeredFlag()
		{
			_hasBeenTriggeredThisTurn = false;
		}

		#region Status manipulation

		public bool HasStatus(CardStatus flag)
		{
			return _currentStatus.Has(flag);
		}

		public bool IsOfGivenTypeAndWithoutStatus(CardType type, CardStatus status)
		{
			// CardType.Any is a wildcard for the type test. The CardType property also reports Any
			// when CardInfo is null.
			bool isCorrectType = type == CardType.Any || CardType == type;
			bool hasNoStatus = !HasStatus(status);
			return isCorrectType && hasNoStatus;
		}

		public void AddStatus(CardStatus flag)
		{
			if (!HasStatus(flag))
			{
				// The flag helpers return a new value, so the result is assigned back. The change
				// event fires only when the flag was actually absent, so adding a status twice
				// raises nothing.
				_currentStatus = _currentStatus.Add(flag);
				OnCardStatusChanged(new CardStatusChangedArgs { Card = this, Status = _currentStatus });
			}
		}

		public bool IsCursed { get { return HasStatus(CardStatus.Cursed); } }
		public bool IsFrozen { get { return HasStatus(CardStatus.Frozen); } }

		public void RemoveStatus(CardStatus flag)
		{
			if (HasStatus(flag))
			{
				_currentStatus = _currentStatus.Remove(flag);
				OnCardStatusChanged(new CardStatusChangedArgs { Card = this, Status = _currentStatus });
			}
		}

		public bool HasCardAbility(CardAbilities flag)
		{
			// Abilities granted at runtime are combined with the abilities from card data. This
			// call requires CardInfo to be set.
			return _bypassingAbilities.Has(flag) || CardInfo.HasCardAbility(flag);
		}

		public void AddBypassingCardAbility(CardAbilities flag)
		{
			_bypassingAbilities = _bypassingAbilities.Add(flag);
		}

		public void RemoveBypassingCardAbility(CardAbilities flag)
		{
			_bypassingAbilities = _bypassingAbilities.Remove(flag);
		}

		#endregion

		public bool IsUnknown { get { return CardInfo != null && CardInfo.IsUnknown; } }
		/// <summary>
		/// &amp;&amp; binds tighter than ||, so a face-down card counts as a trap even when
		/// CardInfo is null.
		/// </summary>
		public bool IsTrap { get { return CardInfo != null && CardInfo.IsTrap || _faceDown; } }
		public bool IsEquipment
		{
			get
			{
				// Face-down is checked first, so a face-down card counts as equipment whatever its
				// data says.
				if (FaceDown)
					return true;
				if (IsUnknown)
					return false;
				return CardInfo != null
					&& (CardInfo.Type == CardType.Weapon || CardInfo.Type == CardType.Stance || CardInfo.Type == CardType.Item);
			}
		}

		public bool IsWeapon { get { return CardInfo != null && CardInfo.Type == CardType.Weapon; } }
		public bool IsSpecial { get { return CardInfo != null && CardInfo.Type == CardType.Colorless; } }

		public bool HasAnActivableType { get { return CardInfo != null && CardInfo.ActivationType != CardActivationType.None; } }

		/// <summary>
		/// The checks run in a fixed order and the first failure is the status returned. For
		/// example, a frozen card reports Frozen even if it was also used this turn.
		/// </summary>
		public CardActivationStatus IsCurrentlyActivable(GameSession gameSession)
		{
			if (IsFrozen)
				return CardActivationStatus.Frozen;

			// DoubleStrike allows a second use in a turn. With it, a _turnUsages of 0 or 1 passes
			// and 2 fails. Without it, 1 already fails.
			if (HasCardAbility(CardAbilities.DoubleStrike))
			{
				if (_turnUsages > 1)
					return CardActivationStatus.AlreadyUsedThisTurn;
			}
			else if (_turnUsages > 0)
				return CardActivationStatus.AlreadyUsedThisTurn;

			if (_isHeavy)
				return CardActivationStatus.Heavy;
			if (_faceDown)
				return CardActivationStatus.FaceDown;

			// Pay checks fading and then energy. For example, an activation cost of 2 plus 1 added
			// by IncreaseActivationCost is 3, which against 2 energy gives NotEnoughEnergy.
			// Durability fails at zero remaining usages, while unlimited cards report 999 and
			// pass. Activation types not listed fall through to the rule checks.
			switch (CardInfo.ActivationType)
			{
				case CardActivationType.Pay:
					if (IsFadingCard() && GetCurrentFading() <= 0)
						return CardActivationStatus.EmptyFading;
					int currentEnergy = gameSession.GetCharacterCurrentEnergy(_ownerPlayer);
					if (GetActivationCost() > currentEnergy)
						return CardActivationStatus.NotEnoughEnergy;
					break;
				case CardActivationType.Durability:
					if (GetRemainingUsagesCount() <= 0)
						return CardActivationStatus.EmptyDurability;
					break;
				case CardActivationType.None:
					return CardActivationStatus.DoesNotHaveActivationType;
			}

			// Uses the first rule that has a payable ability and no invalid requirement. Only that
			// rule is tested for fumbling.
			var rule = GetActivatedRuleBasedOnRequirements(gameSession);
			if (rule == null)
				return CardActivationStatus.UnmatchedConditions;

			if (rule.WillFumble(gameSession))
				return CardActivationStatus.WillFumble;

			return CardActivationStatus.Activable;
		}

		#endregion

		#region Internals

		#region IDisposable

		/// <summary>
		/// Detaches the card's handler from each rule so that later trigger activations no longer
		/// raise CardEffectTriggered on this card.
		/// </summary>
		public void Dispose()
		{
			foreach (var rule in _rules)
			{
				rule.TriggerActivated -= TriggerActivatedHandler;
			}
		}

		#endregion

		#region ICloneable

		public object Clone()
		{
			// MemberwiseClone copies fields shallowly, so the clone starts out sharing the
			// original's rule list, modifier list and event subscribers. OnAfterClone runs on the
			// clone to replace them.
			var clone = (Card)MemberwiseClone();
			clone.OnAfterClone();

			return clone;
		}

		void OnAfterClone()
		{
			// Subscribers are cleared so that listeners on the original do not receive events
			// raised by the copy.
			CardBurnEffectConsumed = null;
			CardEffectTriggered = null;
			CardStatusChanged = null;
			CardModified = null;
			var clonedRules = _rules;
			// The clone gets a fresh list before AddNewRule appends to Rules. The old list stays
			// with the original card.
			_rules = new List<GameplayRule>(_rules.Count);
			foreach (var rule in clonedRules)
			{
				var trigger = (Trigger)rule.Trigger.Clone();
				var action = (GameplayAction)rule.Action.Clone();
				AddExtraInfoOnStatModifierAction(action);
				LaunchRequirement requirement = rule.Requirement == null ? null : (LaunchRequirement)rule.Requirement.Clone();
				// AddNewRule registers this clone as the trigger's owner card and subscribes the
				// clone's own handler.
				AddNewRule(trigger, action, rule.BurnEffect, requirement);
			}
			var clonedStatModifiers = _statModifiers;
			_statModifiers = new List<StatModifier>(_statModifiers.Count);
			foreach (var statModifier in clonedStatModifiers)
			{
				var otherStatModifier = (StatModifier)statModifier.Clone();
				AddStatModifier(otherStatModifier);
			}
		
			// Pushes the owner into the new rules. This throws unless the original's owner was
			// Player1 or Player2.
			RegisterOwner(_ownerPlayer);
		}

		#endregion

		public void ResolveInfos(CardHolder cardDatas)
		{
			// CardInfo is assigned before the loop because AddNewRule reads CardInfo.Type when it
			// stamps damage and attack actions.
			Rules.Clear();
			CardInfo = cardDatas;

			foreach (var ruleHolder in CardInfo.Rules)
			{
				// Triggers are created by reflection from the holder's class, so each trigger
				// class needs a parameterless constructor.
				var trigger = (Trigger)Activator.CreateInstance(ruleHolder.Trigger.TriggerClass);
				trigger.ResolveInfos(ruleHolder.Trigger);
				trigger.RegisterOwnerPlayer(_ownerPlayer);

				var action = GameplayActionHolderFactory.GetAction(ruleHolder.GameplayAction.Type);
				action.ResolveInfos(ruleHolder.GameplayAction);
				action.RegisterOwnerPlayer(_ownerPlayer);
				// Additional actions are attached to the main action rather than becoming separate
				// rules.
				foreach (var additionalActionHolder in ruleHolder.AdditionalGameplayActions)
				{
					var additionalAction = GameplayActionHolderFactory.GetAction(additionalActionHolder.Type);
					additionalAction.ResolveInfos(additionalActionHolder);
					additionalAction.RegisterOwnerPlayer(_ownerPlayer);
					action.AdditionalActions.Add(additionalAction);
				}
				action.RandomAction = ruleHolder.RandomAction;

				LaunchRequirement requirement = null;
				// A requirement is built only when the holder and its class are both present.
				// Otherwise the rule has a null requirement.
				if (ruleHolder.LaunchRequirement != null && ruleHolder.LaunchRequirement.RequirementClass != null)
				{
					requirement = (LaunchRequirement)Activator.CreateInstance(ruleHolder.LaunchRequirement.RequirementClass);
					requirement.ResolveInfos(ruleHolder.LaunchRequirement);
					requirement.RegisterOwnerPlayer(_ownerPlayer);
				}

				AddNewRule(trigger, action, ruleHolder.BurnEffect, requirement);
			}
			foreach (var rule in Rules)
			{
				AddExtraInfoOnStatModifierAction(rule.Action);
			}
		}

		public void RegisterOwner(ActorType owner)
		{
			// Only the two player values are accepted. Any other value throws before any state
			// changes.
			if (owner != ActorType.Player1 && owner != ActorType.Player2)
				throw new ArgumentException("owner");
			_ownerPlayer = owner;
			foreach (var rule in Rules)
			{
				rule.RegisterOwner(owner);
			}
		}

		public void AddNewRule(Trigger trigger, GameplayAction action, bool isBurnEffect, LaunchRequirement requirement)
		{
			var rule = new GameplayRule(trigger, action, isBurnEffect, requirement);
			AddExtraInfoOnTrigger(trigger);
			AddExtraInfoOnAction(action);
			Rules.Add(rule);
			// The handler is attached so that activations of this rule's trigger are turned into
			// CardEffectTriggered on the card.
			rule.TriggerActivated += TriggerActivatedHandler;
		}

		private void AddExtraInfoOnTrigger(Trigger trigger)
		{
			trigger.RegisterOwnerCard(this);
		}

		private void AddExtraInfoOnAction(GameplayAction action)
		{
			if (action is InflictDamageGameplayAction)
			{
				var damagableAction = ((InflictDamageGameplayAction)action);
				damagableAction.CardType = CardInfo.Type;
				damagableAction.CardId = SessionId;
			}

			if (action is AttackGameplayAction)
			{
				var attackAction = ((AttackGameplayAction)action);
				attackAction.CardType = CardInfo.Type;
				attackAction.CardId = SessionId;
			}
		}

		private void AddExtraInfoOnStatModifierAction(GameplayAction action)
		{
			if (action is StatModifierAction)
			{
				var statModifierAction = ((StatModifierAction)action);
				statModifierAction.RegisterCardId(_sessionId);
			}
		}

		private void TriggerActivatedHandler(object sender, TriggerActivatedArgs e)
		{
			// Triggers that are paid card abilities are excluded. Every other trigger activation
			// raises CardEffectTriggered.
			if (!(e.Trigger is CardAbilityTrigger) || !((CardAbilityTrigger)e.Trigger).IsPaidAbility)
				OnCardEffectTriggered(new CardEffectTriggeredArgs { EventActor = _ownerPlayer, Card = this });
		}

		public bool OnGameEvent(GameplayEventArgs eventArguments)
		{
			// A fading card with no fading left ignores all events, and so does a frozen card.
			if (IsFadingCard() && GetCurrentFading() <= 0)
				return false;
			if (IsFrozen)
				return false;
			bool matches = false;

			// The burn state is captured before the rules run so that consumption can be detected
			// afterwards.
			bool hadABurnEffect = HasARemainingBurnEffect();
			// Every rule is evaluated, even after one has matched, so all matching rules react to
			// the same event.
			foreach (var rule in Rules)
			{
				var ruleMatches = rule.OnGameEvent(eventArguments);
				if (ruleMatches)
				{
					matches = true;
				}
			}
			// The event fires only on a transition, from having a remaining burn effect to having
			// none. For example, a card with a single burn rule that fires raises it once.
			if (matches && hadABurnEffect && !HasARemainingBurnEffect())
				OnCardBurnEffectConsumed(new CardBurnEffectConsumedArgs { EventActor = _ownerPlayer, Card = this });

			if (matches)
			{
				_hasBeenTriggeredThisTurn = true;
			}
			return matches;
		}

		public void RegisterObserverOnActions(GameplayAction.GameActionHandler handler)
		{
			foreach (var rule in Rules)
			{
				rule.RegisterObserverOnActions(handler);
			}
		}

		public void UnregisterObserverOnActions(GameplayAction.GameActionHandler handler)
		{
			foreach (var rule in Rules)
			{
				rule.UnregisterObserverOnActions(handler);
			}
		}

		/// <summary>
		/// Returns the card to its in-hand state, with counters cleared, modifiers dropped and
		/// PlayedTurn at -1. Owner, foil and the triggered-this-turn flag are left unchanged.
		/// </summary>
		public void ResetInternalFlags()
		{
			_faceDown = false;
			_remainingUsages = 0;
			_remainingFading = 0;
			_activationAdditionalCost = 0;
			_isHeavy = false;
			_turnUsages = 0;
			foreach (var rule in Rules)
			{
				rule.ResetInternalFlags();
			}
			_statModifiers.Clear();
			_bypassingAbilities = CardAbilities.None;
			_bypassedAttack = -1;
			_bypassedRange = -1;
			_currentStatus = CardStatus.None;
			_playedTurn = -1;
		}

		#region Fading

		public bool IsAboutToLoseLastFading(int value)
		{
			if (!IsFadingCard())
				return false;
			// The value is a delta. For example, 1 remaining fading plus -1 gives 0, so the result
			// is true.
			int targetValue = _remainingFading + value;
			return targetValue <= 0;
		}

		public int GetCurrentFading()
		{
			if (!IsFadingCard())
				return -1;
			// In hand, the value comes from the data, because _remainingFading is only filled by
			// OnCardAboutToBePlayed. A non-fading card reports -1.
			return IsInHand ? CardInfo.Fading : _remainingFading;
		}

		public bool IsFadingCard()
		{
			return CardInfo.Fading > 0;
		}

		#endregion

		#region Activation

		public bool IsPaidAbilityCard() { return CardInfo.ActivationType == CardActivationType.Pay; }

		public int GetActivationCost() { return CardInfo.ActivationCost + _activationAdditionalCost; }

		public void IncreaseActivationCost()
		{
			_activationAdditionalCost++;
		}

		#endregion

		#region Durability

		public int GetRemainingUsagesCount()
		{
			if (!IsCardWithDurability())
				return -1;
			// A data count of 0 means unlimited durability and is reported as 999. A card without
			// durability reports -1.
			if (CardInfo.UsagesCount == 0)
				return 999;
			return IsInHand ? CardInfo.UsagesCount : _remainingUsages;
		}

		public bool IsCardWithDurability()
		{
			return CardInfo.ActivationType == CardActivationType.Durability;
		}

		public bool IsCardWithLimitedDurability()
		{
			if (!IsCardWithDurability())
				return false;

			if (CardInfo.UsagesCount == 0)
				return false;

			return true;
		}

		public bool HasRemainingUsagesCount()
		{
			int usagesCount = GetRemainingUsagesCount();
			// The 999 value for unlimited durability is excluded, so unlimited cards return false
			// here.
			return usagesCount > 0 && usagesCount != 999;
		}

		#endregion

		#region Modify stats

		public void ModifyDurability(int value)
		{
			if (value == 0)
				return;

			// The counter is clamped at zero. For example, 2 usages plus -5 gives 0.
			_remainingUsages = Math.Max(_remainingUsages + value, 0);
		}

		public void ModifyFading(int value)
		{
			if (value == 0)
				return;

			_remainingFading = Math.Max(_remainingFading + value, 0);
		}

		void InitializeFading()
		{
			if (IsFadingCard())
				_remainingFading = CardInfo.Fading;
		}

		void InitializeDurability()
		{
			if (IsCardWithLimitedDurability())
				_remainingUsages = CardInfo.UsagesCount;
		}

		/// <summary>
		/// Paying and using both count toward the same per-turn limit that IsCurrentlyActivable
		/// checks, and ResetActivation clears it.
		/// </summary>
		public void OnPayActivation()
		{
			_turnUsages++;
		}

		public void OnUseActivation()
		{
			_turnUsages++;
		}

		public void ResetActivation() { _turnUsages = 0; }

		void ActivateEquipmentHeaviness()
		{
			if (HasCardAbility(CardAbilities.Heavy))
			{
				// While this flag is set, IsCurrentlyActivable reports Heavy until RemoveHeaviness
				// clears it. CardModified is raised only when the card actually becomes heavy.
				_isHeavy = true;
				OnCardModified(new CardModifiedArgs());
			}
		}

		public void RemoveHeaviness()
		{
			_isHeavy = false;
		}

		public bool IsHeavy { get { return _isHeavy; } }

		public bool IsInitiativeOfType(CardType type)
		{
			return CardInfo.Type == type && HasCardAbility(CardAbilities.Initiative);
		}
		#endregion

		/// <summary>
		/// Fills the runtime fading and durability counters from the data. Once PlayedTurn is set,
		/// reads use these counters, so this must happen before they are read.
		/// </summary>
		public void OnCardAboutToBePlayed()
		{
			InitializeFading();
			InitializeDurability();
		}

		public void OnCardBeingPlayed()
		{
			ActivateEquipmentHeaviness();
		}

		public bool HasABurnEffect()
		{
			return Rules.Any((rule) => rule.HasABurnEffect());
		}

		public bool HasARemainingBurnEffect()
		{
			return Rules.Any((rule) => rule.HasARemainingBurnEffect());
		}

		public bool HasPayableAbility()
		{
			return GetActivationCost() != -1;
		}

		public bool HasAnAttackAction()
		{
			return Rules.Any((rule) => rule.Action is AttackGameplayAction);
		}

		public bool HasADamageModifierAction()
		{
			return Rules.Any((rule) => rule.Action is DamageModifierAction);
		}
		public bool HasAnEquipTrigger()
		{
			return Rules.Any((rule) => rule.Trigger is EquipTrigger);
		}

		public int GetAttackValue()
		{
			var attackValue = GetBaseAttackValue();
			attackValue += GetAttackValueModificator();
			// The total is floored at zero. For example, a base of 3 with modifiers of +2 and -6
			// gives -1, which becomes 0.
			attackValue = Math.Max(attackValue, 0);
			return attackValue;
		}

		public int GetAttackValueNextTurn()
		{
			var attackValue = GetAttackValue();
			// Removes modifiers that expire at the start of next turn. For example, a base of 3
			// with a +2 that expires is 5 now and 3 next turn.
			attackValue -= GetAttackValueModificatorExpiringNextTurn();
			attackValue = Math.Max(attackValue, 0);
			return attackValue;
		}

		int GetBaseAttackValue()
		{
			// A forced value of -1 means none is set, so the data value is used.
			return _bypassedAttack != -1 ? _bypassedAttack : CardInfo.GetAttackValue();
		}

		int GetAttackValueModificator()
		{
			var attributeModifiers = _statModifiers.OfType<AttributeStatModifier>()
												   .Where((attributeModifier) => attributeModifier.Attribute == AttributeType.WeaponAttackValue);
			int modifierValue = 0;
			foreach (var attributeModifier in attributeModifiers)
			{
				modifierValue += attributeModifier.Value;
			}
			return modifierValue;
		}

		int GetAttackValueModificatorExpiringNextTurn()
		{
			var attributeModifiers = _statModifiers.OfType<AttributeStatModifier>()
												   .Where((attributeModifier) => attributeModifier.Attribute == AttributeType.WeaponAttackValue
															  && attributeModifier.WillExpireAfterBeginningOfNextTurn());
			int modifierValue = 0;
			foreach (var attributeModifier in attributeModifiers)
			{
				modifierValue += attributeModifier.Value;
			}
			return modifierValue;
		}

		public void ForceWeaponAttack(int value)
		{
			_bypassedAttack = value;
			// Clears the whole stat modifier list, including range modifiers, not only attack
			// ones.
			RemoveTemporaryWeaponModifiers();
		}

		public int GetAttackRange()
		{
			var attackValue = GetBaseAttackRange();
			attackValue += GetAttackRangeModificator();
			attackValue = Math.Max(attackValue, 0);
			return attackValue;
		}

		public int GetAttackRangeNextTurn()
		{
			var attackValue = GetAttackRange();
			attackValue -= GetAttackRangeModificatorExpiringNextTurn();
			attackValue = Math.Max(attackValue, 0);
			return attackValue;
		}

		int GetBaseAttackRange()
		{
			return _bypassedRange != -1 ? _bypassedRange : CardInfo.GetAttackRange();
		}

		int GetAttackRangeModificator()
		{
			var attributeModifiers = _statModifiers.OfType<AttributeStatModifier>()
												   .Where((attributeModifier) => attributeModifier.Attribute == AttributeType.WeaponRangeValue);
			int modifierValue = 0;
			foreach (var attributeModifier in attributeModifiers)
			{
				modifierValue += attributeModifier.Value;
			}
			return modifierValue;
		}

		int GetAttackRangeModificatorExpiringNextTurn()
		{
			var attributeModifiers = _statModifiers.OfType<AttributeStatModifier>()
												   .Where((attributeModifier) => attributeModifier.Attribute == AttributeType.WeaponRangeValue
															  && attributeModifier.WillExpireAfterBeginningOfNextTurn());
			int modifierValue = 0;
			foreach (var attributeModifier in attributeModifiers)
			{
				modifierValue += attributeModifier.Value;
			}
			return modifierValue;
		}

		public void ForceWeaponRange(int value)
		{
			_bypassedRange = value;
			// This clears the whole stat modifier list as well, so attack modifiers are dropped
			// too.
			RemoveTemporaryWeaponModifiers();
		}

		public void LaunchPayableAbility()
		{
			// Launches the action of the first rule with a payable ability, retargeted relative to
			// that action's owner. Nothing happens if no such rule exists.
			var gameplayAction = _rules.Where((rule) => rule.HasPayableAbility())
									.Select((rule) => rule.Action)
									.FirstOrDefault();
			if (gameplayAction != null)
			{
				gameplayAction.ChangeTargetsBasedOnOwner(gameplayAction.OwnerPlayer);
				gameplayAction.Launch();
			}
		}

		public void ForceConsumeBurnEffect()
		{
			foreach (var rule in Rules.Where(rule => rule.HasARemainingBurnEffect()))
			{
				rule.ForceConsumeBurnEffect();
			}
		}

		public bool WillFumbleOnEquip(GameSession gameSession)
		{
			// Only cards whose every rule is an equip rule are considered. All() is true on an
			// empty list, so a card with no rules reaches the check below and reports a fumble.
			if (!HasOnlyEquipRules())
				return false;

			var equippableRules = GetEquipedRulesBasedOnRequirements(gameSession).ToList();

			// Equipping fumbles when no equip rule passes its requirements, or when every one that
			// passes would fumble.
			return equippableRules.Count == 0 ||
					equippableRules.All(rule => rule.WillFumble(gameSession));
		}

		bool HasOnlyEquipRules()
		{
			return Rules.All(rule => rule.HasEquipAbility());
		}

		public bool WillCardActivationOrEquipFumble(GameSession gameSession)
		{
			var activatableRule = GetActivatedRuleBasedOnRequirements(gameSession);
			return activatableRule == null;
		}

		public bool WillCardActivationOrEquipGenerateAttack(GameSession gameSession)
		{
			var activatableRule = GetActivatedRuleBasedOnRequirements(gameSession);
			return activatableRule != null && activatableRule.DoesInflictCombatDamage();
		}

		public IEnumerable<GameplayRule> GetEquipedRulesBasedOnRequirements(GameSession gameSession)
		{
			return Rules.Where(rule => rule.HasEquipAbility() && rule.HasNoInvalidRequirement(gameSession));
		}

		public GameplayRule GetActivatedRuleBasedOnRequirements(GameSession gameSession)
		{
			return Rules.FirstOrDefault(rule => rule.HasPayableAbility() && rule.HasNoInvalidRequirement(gameSession));
		}

		public bool IsGeneratingWeaponBonusEffectOnPlayOrActivation(GameSession gameSession)
		{
			bool isGeneratingWeaponBonusEffect = false;
			foreach (var rule in Rules)
			{
				// Only each rule's main action is inspected. The loop stops at the first weapon
				// stat modifier tied to an equip or card-ability trigger.
				var action = rule.Action as StatModifierAction;
				if (action != null && action.IsWeaponModifier)
				{
					var trigger = rule.Trigger;
					if (trigger is EquipTrigger || trigger is CardAbilityTrigger)
					{
						isGeneratingWeaponBonusEffect = true;
						break;
					}
				}
			}
			return isGeneratingWeaponBonusEffect;
		}

		List<GameplayRule> _rules = new List<GameplayRule>();
		List<StatModifier> _statModifiers = new List<StatModifier>();
		void RemoveTemporaryWeaponModifiers()
		{
			_statModifiers.Clear();
		}

		public void AddStatModifier(StatModifier modifier)
		{
			_statModifiers.Add(modifier);
		}

		public void RemoveStatModifier(StatModifier modifier)
		{
			_statModifiers.Remove(modifier);
		}

		/// <summary>
		/// Collects, in a new list, each rule's main action that is a damage modifier activated by
		/// the given player, card type, damage type and attack flags. Additional actions are not
		/// checked.
		/// </summary>
		public IEnumerable<GameplayAction> GetAuraActionsActivatedBy(PlayerType player, CardType cardType, DamageType damageType, AttackFlags attackFlags)
		{
			var auraActions = new List<GameplayAction>();
			foreach (var rule in Rules)
			{
				var damageModifierAction = rule.Action as DamageModifierAction;
				if (damageModifierAction != null && damageModifierAction.IsActivatedBy(player, cardType, damageType, attackFlags))
				{
					auraActions.Add(damageModifierAction);
				}
			}
			return auraActions;
		}

		#region Events

		void OnCardBurnEffectConsumed(CardBurnEffectConsumedArgs args)
		{
			// The delegate is copied to a local so that a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			var cardBurnEffectConsumed = CardBurnEffectConsumed;
			if (cardBurnEffectConsumed != null)
				cardBurnEffectConsumed(this, args);
		}

		void OnCardEffectTriggered(CardEffectTriggeredArgs args)
		{
			var cardEffectTriggered = CardEffectTriggered;
			if (cardEffectTriggered != null)
				cardEffectTriggered(this, args);
		}

		void OnCardStatusChanged(CardStatusChangedArgs args)
		{
			var cardStatusChanged = CardStatusChanged;
			if (cardStatusChanged != null)
				cardStatusChanged(this, args);
		}

		void OnCardModified(CardModifiedArgs args)
		{
			var cardModified = CardModified;
			if (cardModified != null)
				cardModified(this, args);
		}

		#endregion

		#region Private data

		private ActorType _ownerPlayer;

		private int _sessionId;

		private bool _faceDown;

		private int _remainingUsages;
		private int _remainingFading;
		private int _activationAdditionalCost;
		private bool _isHeavy;
		private bool _isFoil;

		private int _turnUsages;


		private CardStatus _currentStatus;
		private CardAbilities _bypassingAbilities;

		private bool _hasBeenTriggeredThisTurn;
		/// <summary>
		/// -1 means no forced attack value. ForceWeaponAttack sets it and ResetInternalFlags
		/// restores -1.
		/// </summary>
		private int _bypassedAttack = -1;
		/// <summary>
		/// -1 means no forced range value. ForceWeaponRange sets it and ResetInternalFlags restores
		/// -1.
		/// </summary>
		private int _bypassedRange = -1;

		#endregion

		#endregion
	}
}
