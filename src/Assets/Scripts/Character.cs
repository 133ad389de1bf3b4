/*
 * Tracks one player's character: hit points, armor, energy and energy slots, remaining moves,
 * guard, status and a set of stat modifiers, and raises an event for each visible change so
 * outside code can react. Callers drive it through turn hooks (OnTurnStart, OnTurnEnd,
 * OnOpponentTurnStart), combat entry points (Hit, Damage, Heal, AddArmor) and modifier entry
 * points (AddNewStatModifier, OnStatModifiersEndCondition, OnCardRemovedFromBoard). Hit handles
 * the guard first and then calls Damage, which drains armor before hit points. Stat modifiers live
 * in a master list at index 0 plus per-end-condition lists that share the same instances, and
 * Clone rebuilds these lists so a copy can change without touching the original. RegisterOwner
 * should run before events matter, since every event carries the stored owner.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
public class Character : ICloneable
{
    /// <summary>
    /// Index of the master modifier list inside _statModifiers; every added modifier goes here,
    /// whatever its end condition, and all lookups (cost, skills, removal by card) scan only this
    /// list.
    /// </summary>
    private const int DefaultModifiersList = 0;

    /// <summary>
    /// Stamped on most events as EventActor; it holds the enum's default value until RegisterOwner
    /// sets it.
    /// </summary>
    private ActorType _owner;
    private CharacterClassType _class = CharacterClassType.Knight;
    private int _remainingMoves;
    private int _currentEnergy;
    private int _totalArmor;
    private CharacterStatus _currentStatus;
    private bool _guardActivated;

    private int _baseSpeed = 6;
    private int _energySlots = 2;
    private int _hitPoints = 25;
    /// <summary>
    /// One list per StatModifierEndCondition value, indexed by the enum's integer value; a modifier
    /// may sit in both the master list and its end-condition list as the same instance, so removal
    /// has to clear it from every list.
    /// </summary>
    private List<StatModifier>[] _statModifiers = ArrayExtensions.InitializeArray<List<StatModifier>>(
        Enum.GetNames(typeof(StatModifierEndCondition)).Length);

    //------------------
    // Event handling
    //------------------
#region Event Handling
    public event EventHandler<EnergyUnlockedArgs> EnergyUnlocked;
    public event EventHandler<EnergyUpdatedArgs> EnergyUpdated;
    public event EventHandler<MovesUpdatedArgs> MovesUpdated;
    public event EventHandler<MovesConsumedArgs> MovesConsumed;
    public event EventHandler<StatusChangedArgs> StatusChanged;
    public event EventHandler<StatModifierCreatedArgs> StatModifierCreated;
    public event EventHandler<StatModifierDestroyedArgs> StatModifierDestroyed;
    public event EventHandler<GuardModifiedArgs> GuardStatusModified;
    public event EventHandler<HitReceivedArgs> HitReceived;
    public event EventHandler<DamageBlockedArgs> DamageBlocked;
    public event EventHandler<DamageAbsorbedArgs> DamageAbsorbed;
    public event EventHandler<CharacterDamagedArgs> CharacterDamaged;
    public event EventHandler<CharacterHealedArgs> CharacterHealed;
    public event EventHandler<CharacterDiedArgs> CharacterDied;
    public event EventHandler<ArmorUpdatedArgs> ArmorUpdated;
#endregion

#region Public Interface
    public CharacterClassType Class
    {
        get { return _class; }
        set { _class = value; }
    }

    public int CurrentEnergy
    {
        get { return _currentEnergy; }
    }

    public int EnergySlots
    {
        get { return _energySlots; }
    }

    public int CurrentHitPoints
    {
        get { return _hitPoints; }
    }

    public bool IsAtFullLife()
    {
        // Compares against the same fixed maximum that Heal caps at, not against a stored maximum.
        return CurrentHitPoints == 25;
    }

    public bool IsAtFullEnergy()
    {
        return CurrentEnergy == EnergySlots;
    }

    public CharacterStatus CurrentStatus
    {
        get { return _currentStatus; }
    }

    public int Armor
    {
        get { return _totalArmor; }
    }

    public int RemainingMoves
    {
        get { return _remainingMoves; }
    }
#endregion
    
    //------------------
    // Event handling
    //------------------
#region Event Triggering
    private void UpdateMoves(int newValue, GameEventCause changeCause)
    {
        // Skipping equal values avoids firing a MovesUpdated event with nothing changed.
        if (newValue == _remainingMoves)
            return;

        int previousMoves = _remainingMoves;
        _remainingMoves = newValue;

        // Moves never go below zero; the reported Amount is measured after clamping, so with 2
        // moves and a new value of -3 the result is 0 moves and Amount -2.
        _remainingMoves = Math.Max(_remainingMoves, 0);
        int changeAmount = _remainingMoves - previousMoves;

        OnMovesUpdated(new MovesUpdatedArgs
        {
            EventActor = _owner,
            Amount = changeAmount, 
            RemainingMoves = _remainingMoves,
            MoveCause = changeCause,
        });
    }
#endregion

#region Cloning
    public object Clone()
    {
        // MemberwiseClone copies fields shallowly, so the event delegates and the modifier array
        // are still shared with the original until OnAfterClone replaces them on the copy.
        var clone = (Character)MemberwiseClone();
        clone.OnAfterClone();

        return clone;
    }

    /// <summary>
    /// Runs on the fresh copy, never on the original.
    /// </summary>
    private void OnAfterClone()
    {
        // nullify events to avoid being registered to the original instance
        EnergyUnlocked = null;
        // Without clearing these, the copy would call the original's subscribers whenever its own
        // state changed.
        EnergyUpdated = null;
        MovesUpdated = null;
        MovesConsumed = null;
        StatusChanged = null;
        StatModifierCreated = null;
        StatModifierDestroyed = null;
        GuardStatusModified = null;
        HitReceived = null;
        DamageBlocked = null;
        DamageAbsorbed = null;
        CharacterDamaged = null;
        CharacterHealed = null;
        CharacterDied = null;
        ArmorUpdated = null;

        // increase list size to accommadate potential new end condition
        var originalModifiers = _statModifiers.ToArray();
        _statModifiers = new List<StatModifier>[Enum.GetNames(typeof (StatModifierEndCondition)).Length];
        // Maps each original modifier to its single copy, so a modifier present in both the master
        // list and an end-condition list is cloned once and both copied lists hold the same
        // instance; RemoveModiferFromAllLists depends on that shared reference.
        var clonedModifiers = new Dictionary<StatModifier, StatModifier>();

        for(var i = 0; i < Enum.GetNames(typeof (StatModifierEndCondition)).Length; i++)
        {
            var originalList = originalModifiers[i];
            _statModifiers[i] = new List<StatModifier>(originalList.Count);

            foreach(var mod in originalList)
            {
                StatModifier clone;
                if (!clonedModifiers.TryGetValue(mod, out clone))
                {
                    clone = (StatModifier)mod.Clone();
                    clonedModifiers.Add(mod, clone);
                }
                _statModifiers[i].Add(clone);
            }
        }
    }
#endregion

    public void RegisterOwner(ActorType player)
    {
        // Only the two player values are accepted; any other actor value throws.
        if (player != ActorType.Player1 && player != ActorType.Player2)
            throw new ArgumentException("player");

        _owner = player;
    }

    /// <summary>
    /// Idempotent: calling it while the guard is already up raises no event.
    /// </summary>
    public void ActivateGuard()
    {
        if (_guardActivated)
            return;

        _guardActivated = true;
        OnGuardStatusModified(new GuardModifiedArgs
        {
            EventActor = _owner, 
            ChangeType = GuardChangeType.Activated,
        });
    }

    /// <summary>
    /// Ends the guard quietly at turn start, reported as Lost, unlike BreakGuard which is caused by
    /// a hit.
    /// </summary>
    private void ResetGuard()
    {
        if (!_guardActivated)
            return;

        _guardActivated = false;
        OnGuardStatusModified(new GuardModifiedArgs
        {
            EventActor = _owner,
            ChangeType = GuardChangeType.Lost,
        });
    }

    /// <summary>
    /// The flag is inverted for the event, so a front attack reports BrokenFromBehind as false.
    /// </summary>
    private void BreakGuard(bool byFrontAttack)
    {
        if (!_guardActivated)
            return;

        _guardActivated = false;
        OnGuardStatusModified(new GuardModifiedArgs
        {
            EventActor = _owner,
            ChangeType = GuardChangeType.Broken,
            BrokenFromBehind = !byFrontAttack,
        });
    }

    public bool IsGuardActivated { get { return _guardActivated; } }
    public bool IsDead { get { return _hitPoints <= 0; } }

    //------------------
    // State
    //------------------
#region State
    public void ChangeInitialAttributes(int speed)
    {
        _baseSpeed = speed;
        _remainingMoves = speed;
    }

    /// <summary>
    /// Sums every cost modifier in the master list that targets the given type or Any; for example
    /// a -1 Any modifier and a +2 modifier for this type give 1.
    /// </summary>
    public int GetCurrentCardCostModificator(CardType cardType)
    {
        var modificator = 0;

        foreach(var baseModifier in _statModifiers[DefaultModifiersList])
        {
            var costModifier = baseModifier as CardCostStatModifier;

            if(costModifier != null)
                if(costModifier.CardType == cardType || costModifier.CardType == CardType.Any)
                    modificator += costModifier.CostModification;
        }

        return modificator;
    }

    /// <summary>
    /// A character counts as immune to a malus only for moves and weapon attack value, and only
    /// while a matching special-skill modifier is present.
    /// </summary>
    public bool IsImmuneToAttributeMalus(AttributeType attribute)
    {
        switch (attribute)
        {
            case AttributeType.Moves:
                return HasSpecialSkill(SpecialSkill.IgnoreMoveMalus);

            case AttributeType.WeaponAttackValue:
                return HasSpecialSkill(SpecialSkill.IgnoreStrengthMalus);

            default:
                return false;
        }
    }

    /// <summary>
    /// Linear scan of the master list; any one SpecialSkillStatModifier with the requested skill is
    /// enough.
    /// </summary>
    public bool HasSpecialSkill(SpecialSkill skillToFind)
    {
        foreach(var modifier in _statModifiers[DefaultModifiersList])
        {
            var skillModifier = modifier as SpecialSkillStatModifier;

            if(skillModifier != null)
                if(skillModifier.SpecialSkill == skillToFind)
                    return true;
        }

        return false;
    }

    public int GetAttribute(AttributeType attribute)
    {
        // Card count and weapon values are answered with -1 and any other attribute with 0; only
        // moves, armor and energy come from this character's state.
        switch(attribute)
        {
            case AttributeType.Moves:
                return RemainingMoves;

            case AttributeType.Armor:
                return Armor;

            case AttributeType.Energy:
                return CurrentEnergy;

            case AttributeType.CardsInHand:
            case AttributeType.WeaponAttackValue:
            case AttributeType.WeaponRangeValue:
                return -1;
        }

        return 0;
    }

    public bool TryToConsumeForcedBackstab()
    {
        return false;
    }
#endregion

#region Turn updates
    /// <summary>
    /// Gets how many move actions will be available on the next turn.
    /// </summary>
    public int GetNextTurnMoveActionsCount()
    {
        int newMoves = ComputeBaseMoves();

        return newMoves;
    }

    /// <summary>
    /// Next-turn moves are exactly the base speed, with no modifier applied here.
    /// </summary>
    private int ComputeBaseMoves()
    {
        int newMoves = _baseSpeed;
        return newMoves;
    }

    public void AddNewStatModifier(StatModifierAction action, int alreadyEvaluatedValue)
    {
        // Move modifiers change remaining moves at once and are not stored as modifiers, so no
        // StatModifierCreated event fires for them.
        if (action.IsMoveModifier)
        {
            AddMoves(alreadyEvaluatedValue, GameEventCause.CardOrFuryEffect);
            return;
        }

        StatModifier statModifier;

        switch(action.ModifierType)
        {
            case ModifierType.Attribute:
                statModifier = new AttributeStatModifier
                {
                    Attribute = action.Attribute,
                    Value = alreadyEvaluatedValue,
                    AppliedOnCardId = action.WeaponCardId,
                };
                break;

            case ModifierType.SpecialSkill:
                statModifier = new SpecialSkillStatModifier
                {
                    SpecialSkill = action.SpecialSkill,
                };
                break;

            case ModifierType.CardCost:
                statModifier = new CardCostStatModifier
                {
                    CardType = action.Infos.CardType,
                    CostModification = alreadyEvaluatedValue,
                };
                break;

            default:
                // Unrecognised modifier types still get a plain modifier so the ownership fields
                // and lists below are filled the same way.
                statModifier = new StatModifier();
                break;
        }

        statModifier.OwnerCardId = action.OwnerCardId;
        // InvertOwner gives ownership to the other player, which decides whose end-condition
        // trigger removes it in OnStatModifiersEndCondition.
        statModifier.OwnerPlayer = action.InvertOwner ? GameTools.GetOtherPlayer(action.OwnerPlayer) : action.OwnerPlayer;
        statModifier.OwnerInfos = action.Infos;
        statModifier.EndCondition = action.EndCondition;

        _statModifiers[DefaultModifiersList].Add(statModifier);

        // CardLeaveBoard modifiers stay only in the master list; they are removed through
        // OnCardRemovedFromBoard instead of an end-condition list.
        if(action.EndCondition != StatModifierEndCondition.CardLeaveBoard)
            _statModifiers[(int)action.EndCondition].Add(statModifier);

        // The event actor is the action's target, not this character's stored owner.
        OnStatModifierCreated(new StatModifierCreatedArgs
        {
            EventActor = action.TargetActor,
            Modifier = statModifier,
        });
    }

    public void OnStatModifiersEndCondition(StatModifierEndCondition endCondition, ActorType triggeringPlayer, CardType cardType)
    {
        // Copied with ToList because RemoveModiferFromAllLists changes the very list being read.
        var modifiersToRemove = _statModifiers[(int)endCondition].ToList();

        foreach (var modifier in modifiersToRemove)
        {
            // For this end condition, cost modifiers for a different card type survive; modifiers
            // that are not cost modifiers are not filtered by type.
            if (endCondition == StatModifierEndCondition.CardOfGivenTypeIsPlayed)
            {
                var card = modifier as CardCostStatModifier;

                if (card != null && cardType != card.CardType)
                    continue;
            }

            // Only modifiers owned by the triggering player end, so the same trigger from the
            // other player leaves them in place.
            if (modifier.OwnerPlayer == triggeringPlayer)
            {
                RemoveModiferFromAllLists(modifier);
            }
        }
    }

    public void ConsumeEnergy(int amount)
    {
        AddEnergy(-amount);
    }

    /// <summary>
    /// Energy is clamped to the range from 0 to the slot count, and the event fires only on real
    /// change: with 3 energy, 4 slots and +5, energy becomes 4 and the event reports 3 to 4.
    /// </summary>
    private void AddEnergy(int amount)
    {
        var prevEnergy = _currentEnergy;

        _currentEnergy += amount;
        ClampEnergy();
        
        if (_currentEnergy != prevEnergy)
        {
            OnEnergyUpdated(new EnergyUpdatedArgs
            {
                EventActor = _owner,
                PreviousAmount = prevEnergy, 
                CurrentAmount = _currentEnergy,
            });
        }
    }

    private void ClampEnergy()
    {
        _currentEnergy = Math.Max(_currentEnergy, 0);
        _currentEnergy = Math.Min(_currentEnergy, _energySlots);
    }

    /// <summary>
    /// Refills without raising EnergyUpdated.
    /// </summary>
    public void ReplenishEnergy()
    {
        _currentEnergy = EnergySlots;
    }

    /// <summary>
    /// Slot count stays within 2 and 10; with 9 slots and +3 the result is 10 and the event reports
    /// Amount 1, while a cut below 2 stops at 2.
    /// </summary>
    private void TryToUnlockEnergySlot(int amount)
    {
        int newSlots = _energySlots + amount;
        newSlots = Math.Min(newSlots, 10);
        newSlots = Math.Max(newSlots, 2);

        if (newSlots != _energySlots)
        {
            int deltaAmount = newSlots - _energySlots;
            _energySlots = newSlots;

            OnEnergyUnlocked(new EnergyUnlockedArgs
            {
                EventActor = _owner,
                Amount = deltaAmount,
            });
        }
    }

    public void ExecuteEnergyAction(EnergyGameplayAction action)
    {
        switch (action.EnergyActionType)
        {
            // Temporary gain is still capped by the current slot count; Unlock changes the cap
            // itself.
            case EnergyActionType.TemporaryGain:
                AddEnergy(action.Amount);
                break;

            case EnergyActionType.Unlock:
                TryToUnlockEnergySlot(action.Amount);
                break;
        }
    }

    /// <summary>
    /// MovesConsumed reports the requested amount before the change, while the later MovesUpdated
    /// reports what was really removed after clamping at zero.
    /// </summary>
    public void ConsumeMoves(int value)
    {
        OnMovesConsumed(new MovesConsumedArgs
        {
            EventActor = _owner,
            Amount = value,
        });
        
        AddMoves(-value, GameEventCause.MoveCommand);

        // While Moonsicked, each move spent also drains the same amount of energy.
        if(CurrentStatus == CharacterStatus.Moonsicked)
            ConsumeEnergy(value);
    }

    private void ReplenishMoveActions()
    {
        UpdateMoves(ComputeBaseMoves(), GameEventCause.EndOfTurn);
    }

    private void AddMoves(int value, GameEventCause cause)
    {
        UpdateMoves(RemainingMoves + value, cause);
    }
#endregion

    public void OnCardRemovedFromBoard(Card card)
    {
        RemoveModifiersOwnedByCard(card);
        RemoveModifiersAppliedOnCard(card);
    }

    private void RemoveModifiersOwnedByCard(Card card)
    {
        // Copied with ToList because removal mutates the master list during the loop.
        var modifiers = _statModifiers[DefaultModifiersList].Where(modifier => modifier.OwnerCardId == card.SessionId).ToList();

        // Only modifiers whose source infos say CardLeaveBoard end when their owning card leaves;
        // others owned by the card stay.
        foreach(var modifier in modifiers)
            if(modifier.OwnerInfos.EndCondition == StatModifierEndCondition.CardLeaveBoard)
                RemoveModiferFromAllLists(modifier);
    }

    /// <summary>
    /// Unlike owner-based removal, every modifier applied on the card goes, whatever its end
    /// condition.
    /// </summary>
    private void RemoveModifiersAppliedOnCard(Card card)
    {
        var modifiers = _statModifiers[DefaultModifiersList].Where(modifier => modifier.AppliedOnCardId == card.SessionId).ToList();

        foreach(var modifier in modifiers)
            RemoveModiferFromAllLists(modifier);
    }

    /// <summary>
    /// Narrower variant that removes only attribute modifiers applied on the card, leaving other
    /// modifier kinds in place.
    /// </summary>
    public void RemoveWeaponModifiersAppliedOnCard(Card card)
    {
        var modifiers = _statModifiers[DefaultModifiersList].Where(modifier => modifier.AppliedOnCardId == card.SessionId).ToList();

        foreach(var modifier in modifiers)
        {
            var attributeModifier = modifier as AttributeStatModifier;

            if(attributeModifier != null)
                RemoveModiferFromAllLists(modifier);
        }
    }

    /// <summary>
    /// Removes only the first modifier matching both owner card and source infos.
    /// </summary>
    private void RemoveModifier(int ownerId, StatModifierActionHolder referenceInfos)
    {
        var modifier = _statModifiers[DefaultModifiersList].FirstOrDefault(
            modifier => modifier.OwnerCardId == ownerId && modifier.OwnerInfos.IsEqual(referenceInfos));
        
        if (modifier != null)
            RemoveModiferFromAllLists(modifier);
    }

    /// <summary>
    /// List.Remove drops the first matching reference in each list, so a modifier shared by the
    /// master and end-condition lists disappears from both; the event fires even if it was in none.
    /// </summary>
    private void RemoveModiferFromAllLists(StatModifier modifier)
    {
        foreach(var modifierListKey in _statModifiers)
            modifierListKey.Remove(modifier);

        OnStatModifierDestroyed(new StatModifierDestroyedArgs
        {
            Modifier = modifier
        });
    }

    //------------------
    // Turn related
    //------------------
    public void OnTurnStart(bool isFirstTurn, bool temporary)
    {
        // The slot is unlocked before the refill, so the new slot starts full.
        if(!isFirstTurn)
            TryToUnlockEnergySlot(1);

        ReplenishEnergy();

        // Temporary turns keep the guard raised.
        if(!temporary)
            ResetGuard();
    }

    public void OnTurnEnd(bool temporary)
    {
        // Moves reset to base speed at the end of a non-temporary turn, so unspent moves do not
        // carry over.
        if(!temporary)
            ReplenishMoveActions();
    }

    public void OnOpponentTurnStart()
    {
        // Status lasts only until the opponent's turn begins.
        ResetStatus();
    }

    public void Hit(HitInfos hitInfos)
    {
        int incomingDamage = hitInfos.Damage;
        // HitReceived always fires first with the raw damage, even if the guard then blocks it.
        OnCharacterHit(new HitReceivedArgs
        {
            EventActor = _owner, 
            InitialDamage = incomingDamage, 
            VisualDamageType = hitInfos.VisualDamageType,
        });

        bool blockedDamage = false;
        // Any hit that does not ignore the guard breaks it, but only a front attack is blocked; a
        // hit from behind breaks the guard and still deals full damage.
        if (IsGuardActivated && !hitInfos.IgnoreGuard)
        {
            bool frontalAttack = hitInfos.AttackFlags.Has(AttackFlags.Front);
            BreakGuard(frontalAttack);

            if(frontalAttack)
            {
                OnDamageBlocked(new DamageBlockedArgs
                {
                    EventActor = _owner, 
                    InitialDamage = incomingDamage,
                    BlockedDamage = incomingDamage,
                });

                incomingDamage = 0;
                blockedDamage = true;
            }
        }
        
        // A blocked hit skips Damage entirely, so no CharacterDamaged or CharacterDied event
        // follows.
        if(!blockedDamage)
            Damage(incomingDamage, hitInfos.DamageType, hitInfos.VisualDamageType, hitInfos.DamageSource, hitInfos.CardId);
    }

    public void Damage(int damage, DamageType damageType, VisualDamageType visualDamageType, ActorType sourcePlayer, int cardId)
    {
        // Negative damage counts as zero, so Damage can never heal.
        if (damage < 0)
            damage = 0;

        var actuallyDamaging = damage;

        if(damage > 0)
        {
            // consume armor first
            actuallyDamaging = ConsumeArmor(damage);

            if (actuallyDamaging <= 0)
            {
                OnDamageAbsorbed(new DamageAbsorbedArgs
                {
                    EventActor = _owner, 
                    InitialDamage = damage,
                });
            }
            else
            {
                // from the characters point of view this is the value that will be removed from life
                _hitPoints -= actuallyDamaging;
                _hitPoints = Math.Max(_hitPoints, 0);
            }
        }

        // Checked on every call, so CharacterDied fires again for each later Damage call while hit
        // points are at zero.
        if (_hitPoints <= 0)
        {
            OnCharacterDied(new CharacterDiedArgs
            {
                EventActor = _owner
            });
        }

        // characters don't know anything about their opponent state 
        // this is why we need to dispatch an event with the resulting valye
        OnCharacterDamaged(new CharacterDamagedArgs
        {
            EventActor = _owner,
            DamageAmount = actuallyDamaging,
            DamageType = damageType,
            VisualDamageType = visualDamageType,
            DamageSource = sourcePlayer,
            DamageCardId = cardId,
        });
    }

    /// <summary>
    /// Capped at 25; with 23 HP and a heal of 5 the character reaches 25 and the event reports 2,
    /// while a zero or negative amount changes nothing.
    /// </summary>
    public void Heal(int amount)
    {
        var newHP = Math.Min(_hitPoints + amount, 25);

        var actualValue = newHP - _hitPoints;

        if (actualValue > 0)
        {
            _hitPoints = newHP;
            OnCharacterHealed(new CharacterHealedArgs
            {
                EventActor = _owner, 
                Amount = actualValue, 
                RemainingHitPoints = _hitPoints,
            });
        }
    }

    /// <summary>
    /// Sets hit points directly, with no clamping and no event.
    /// </summary>
    public void SetHitPoints(int life)
    {
        _hitPoints = life;
    }

    public void AddArmor(int amount)
    {
        var prevArmor = _totalArmor;
        _totalArmor += amount;
        // Armor never drops below zero; with 2 armor and -5, armor becomes 0 and the event reports
        // -2.
        _totalArmor = Math.Max(_totalArmor, 0);

        var appliedAmount = _totalArmor - prevArmor;
        if (appliedAmount != 0)
        {
            OnArmorUpdated(new ArmorUpdatedArgs
            {
                EventActor = _owner, 
                Amount = appliedAmount,
                RemainingArmor = _totalArmor,
            });
        }
    }

    /// <summary>
    /// Returns the damage left after armor; without armor the full amount passes through unchanged.
    /// </summary>
    private int ConsumeArmor(int amount)
    {
        if (_totalArmor <= 0)
            return amount;

        var consumedArmor = Math.Min(_totalArmor, amount);

        if (consumedArmor > 0)
        {
            _totalArmor -= consumedArmor;
            OnArmorUpdated(new ArmorUpdatedArgs
            {
                EventActor = _owner, 
                Amount = -consumedArmor,
                RemainingArmor = _totalArmor,
            });
        }

        return amount - consumedArmor;
    }

    public void ChangeStatus(CharacterStatus status)
    {
        // Only a None-to-None change is skipped; setting any other status to itself still raises
        // StatusChanged.
        if (_currentStatus == CharacterStatus.None && status == CharacterStatus.None)
            return;

        var args = new StatusChangedArgs
        {
            EventActor = _owner, 
            PreviousStatus = _currentStatus, 
            NewStatus = status,
        };

        // Args are built before the field changes so PreviousStatus holds the old value.
        _currentStatus = status;

        OnStatusChanged(args);
    }

    private void ResetStatus()
    {
        ChangeStatus(CharacterStatus.None);
    }

#region EventDispatching
    /// <summary>
    /// Each dispatcher copies the delegate into a local before the null check, so a subscriber
    /// removed between check and call cannot leave a null invocation.
    /// </summary>
    private void OnEnergyUnlocked(EnergyUnlockedArgs args)
    {
        var handler = EnergyUnlocked;

        if (handler != null)
            handler(this, args);
    }

    private void OnEnergyUpdated(EnergyUpdatedArgs args)
    {
        var handler = EnergyUpdated;

        if (handler != null)
            handler(this, args);
    }

    private void OnMovesUpdated(MovesUpdatedArgs args)
    {
        var handler = MovesUpdated;

        if (handler != null)
            handler(this, args);
    }

    private void OnMovesConsumed(MovesConsumedArgs args)
    {
        var handler = MovesConsumed;

        if (handler != null)
            handler(this, args);
    }

    private void OnStatusChanged(StatusChangedArgs args)
    {
        var handler = StatusChanged;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnStatModifierCreated(StatModifierCreatedArgs args)
    {
        var handler = StatModifierCreated;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnStatModifierDestroyed(StatModifierDestroyedArgs args)
    {
        var handler = StatModifierDestroyed;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnGuardStatusModified(GuardModifiedArgs args)
    {
        var handler = GuardStatusModified;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnCharacterHit(HitReceivedArgs receivedArgs)
    {
        var handler = HitReceived;

        if (handler != null)
            handler.Invoke(this, receivedArgs);
    }

    private void OnDamageBlocked(DamageBlockedArgs args)
    {
        var handler = DamageBlocked;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnDamageAbsorbed(DamageAbsorbedArgs args)
    {
        var handler = DamageAbsorbed;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnCharacterDamaged(CharacterDamagedArgs args)
    {
        var handler = CharacterDamaged;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnCharacterHealed(CharacterHealedArgs args)
    {
        var handler = CharacterHealed;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnCharacterDied(CharacterDiedArgs args)
    {
        var handler = CharacterDied;

        if (handler != null)
            handler.Invoke(this, args);
    }

    private void OnArmorUpdated(ArmorUpdatedArgs args)
    {
        var handler = ArmorUpdated;

        if (handler != null)
            handler.Invoke(this, args);
    }
#endregion
}
}
