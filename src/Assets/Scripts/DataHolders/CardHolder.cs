/*
 * Holds one card's editable data, written by both Unity serialization and FullSerializer, and
 * answers questions about the card's gameplay rules. Most queries scan the Rules list with LINQ
 * Any and ask each rule's trigger, action or launch requirement; some combine others, as
 * HasAttackEffect excludes cards that have a backstab or cornered effect. Release state is split
 * between the stored set and an override flag: CardSet, Released and IsOpenableInPack honour the
 * override, while IsCreable and IsDestroyable read the raw fields. Name and CardDescription store
 * keys and pass them through Localization.Strings.Get on every read.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class CardHolder
    {
        public CardHolder()
        {
        }

        [fsProperty]
        [SerializeField]
        private CardSet _cardSet = CardSet.Unreleased;

        /// <summary>
        /// Unlike the other fields this one has no serialization attribute; when true, CardSet
        /// reads as Unreleased and Released is false, while _cardSet keeps its stored value
        /// underneath.
        /// </summary>
        private bool _isOverriddenAsUnreleased = false;

        [SerializeField]
        [fsProperty]
        private bool _isFury = false;

        [fsProperty]
        [SerializeField]
        private string _name = "Card Name";

        [SerializeField]
        [fsProperty]
        private int _manaCost = 0;

        [SerializeField]
        [fsProperty]
        private CardActivationType _activationType = CardActivationType.None;

        [SerializeField]
        [fsProperty]
        private int _activationCost = -1;

        [fsProperty]
        [SerializeField]
        private int _usagesCount = -1;

        [SerializeField]
        [fsProperty]
        private int _fading = 0;

        [fsProperty]
        [SerializeField]
        private CardType _type = CardType.Weapon;

        [SerializeField]
        [fsProperty]
        private bool _isTrap = false;

        [SerializeField]
        [fsProperty]
        private CharacterClassType _class = CharacterClassType.Any;

        [fsProperty]
        [SerializeField]
        private CardRarity _rarity = CardRarity.Common;

        [fsProperty]
        [SerializeField]
        private int _animIndex = 0;

        [SerializeField]
        [fsProperty]
        private int _soundIndex = 0;

        [fsProperty]
        [SerializeField]
        private string _cardDescription = string.Empty;

        [fsProperty]
        [SerializeField]
        private List<GameplayRuleHolder> _rules = new List<GameplayRuleHolder>();

        /// <summary>
        /// Flag value changed only through AddCardAbility and RemoveCardAbility and read through
        /// HasCardAbility.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private CardAbilities _cardAbilities;

        /// <summary>
        /// Id 0 marks the unknown placeholder card (see IsUnknown); CardsListHolder hands out real
        /// ids starting from 1.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _databaseId = 0;

        public bool IsFury {
            get { return _isFury; }
            set { _isFury = value; }
        }

        /// <summary>
        /// The setter silently ignores CardSet.Any, so that value is never stored; the getter
        /// reports Unreleased whenever the override is on, whatever _cardSet holds.
        /// </summary>
        public CardSet CardSet {
            get { return _isOverriddenAsUnreleased ? CardSet.Unreleased : _cardSet; }
            set
            {
                if (value != CardSet.Any)
                {
                    _cardSet = value;
                }
            }
        }

        /// <summary>
        /// False if either the override is on or the stored set is Unreleased, so clearing the
        /// override alone does not release a card stored as Unreleased.
        /// </summary>
        public bool Released {
            get { return !_isOverriddenAsUnreleased && _cardSet != CardSet.Unreleased; }
        }

        public bool IsOverriddenAsUnreleased {
            get { return _isOverriddenAsUnreleased; }
            set { _isOverriddenAsUnreleased = value; }
        }

        public bool IsUnknown { get { return _databaseId == 0; } }

        /// <summary>
        /// The setter stores the raw key but the getter returns its localized text, so reading back
        /// right after a set can give a different string.
        /// </summary>
        public string Name {
            get { return Localization.Strings.Get(_name); }
            set { _name = value; }
        }
        
        public int ManaCost {
            get { return _manaCost; }
            set { _manaCost = value; }
        }

        public int Fading {
            get { return _fading; }
            set { _fading = value; }
        }

        public CardType Type {
            get { return _type; }
            set { _type = value; }
        }

        public bool IsTrap {
            get { return _isTrap; }
            set { _isTrap = value; }
        }

        public CharacterClassType Class {
            get { return _class; }
            set { _class = value; }
        }

        public CardRarity Rarity {
            get { return _rarity; }
            set { _rarity = value; }
        }
       
        public CardActivationType ActivationType {
            get { return _activationType; }
            set { _activationType = value; }
        }

        public int ActivationCost {
            get { return _activationCost; }
            set { _activationCost = value; }
        }

        public int UsagesCount {
            get { return _usagesCount; }
            set { _usagesCount = value; }
        }

        public int AnimIndex {
            get { return _animIndex; }
            set { _animIndex = value; }
        }

        public int SoundIndex {
            get { return _soundIndex; }
            set { _soundIndex = value; }
        }

        public string CardDescription {
            get { return Localization.Strings.Get(_cardDescription); }
            set { _cardDescription = value; }
        }

        public List<GameplayRuleHolder> Rules {
            get { return _rules; }
            set { _rules = value; }
        }

        public int DatabaseId {
            get { return _databaseId; }
            set { _databaseId = value; }
        }

        /// <summary>
        /// Goes through Released and the overridden CardSet, whereas IsCreable and IsDestroyable
        /// read _cardSet directly, so a card overridden as unreleased can still be creatable and
        /// destroyable but is not openable in packs.
        /// </summary>
        public bool IsOpenableInPack {
            get { return Released && CardSet != CardSet.Noobie && CardSet != CardSet.StarterPack && Rarity != CardRarity.Free; }
        }

        public bool IsCreable {
            get { return _cardSet != CardSet.Noobie && _cardSet != CardSet.StarterPack && _rarity != CardRarity.Free; }
        }

        public bool IsDestroyable {
            get { return _cardSet != CardSet.Noobie && _cardSet != CardSet.StarterPack && _rarity != CardRarity.Free; }
        }

        public bool HasCardAbility(CardAbilities flag)
        {
            return _cardAbilities.Has(flag);
        }

        /// <summary>
        /// Add returns the combined value rather than changing the field in place, so the result
        /// has to be stored back; RemoveCardAbility follows the same pattern.
        /// </summary>
        public void AddCardAbility(CardAbilities flag)
        {
            _cardAbilities = _cardAbilities.Add(flag);
        }

        public void RemoveCardAbility(CardAbilities flag)
        {
            _cardAbilities = _cardAbilities.Remove(flag);
        }

        /// <summary>
        /// Appends a rule to the end of Rules; a null requirement is treated as no requirement by
        /// HasRequirement and HasRequirementOfType.
        /// </summary>
        public void AddNewRule(TriggerHolder trigger, GameplayActionHolder action, bool isBurnEffect = false, LaunchRequirementHolder requirement = null)
        {
            var rule = new GameplayRuleHolder {
                Trigger = trigger,
                GameplayAction = action,
                BurnEffect = isBurnEffect,
                LaunchRequirement = requirement,
            };
            Rules.Add(rule);
        }

        public bool HasTriggerOfType(TriggerHolder.TriggerType triggerType)
        {
            // These rule queries read Trigger and GameplayAction directly on every rule and only
            // null-check LaunchRequirement.
            return Rules.Any(rule => rule.Trigger.Type == triggerType);
        }

        public bool HasActionOfType(GameplayActionType actionType)
        {
            return Rules.Any(rule => rule.GameplayAction.Type == actionType);
        }

        public bool HasRequirement()
        {
            // Both a null requirement and one of type RequirementType.None count as having no
            // requirement.
            return Rules.Any(rule => rule.LaunchRequirement != null && rule.LaunchRequirement.Type != RequirementType.None);
        }

        public bool HasRequirementOfType(RequirementType requirement)
        {
            return Rules.Any(rule => rule.LaunchRequirement != null && rule.LaunchRequirement.Type == requirement);
        }

        public bool HasRandomAction()
        {
            return Rules.Any(rule => rule.RandomAction);
        }

        public bool HasAfterAttackAction()
        {
            return Rules.Any(rule => rule.GameplayAction.IsAttackActionWithAfterAttackAction());
        }

        public bool HasBurnEffect()
        {
            return Rules.Any(rule => rule.BurnEffect);
        }

        public bool HasAttackEffect()
        {
            // True when some rule fires on an attack or its action is an attack carrying an
            // after-attack action, but forced to false for any card with a backstab or cornered
            // effect, so those cards report only through HasBackstabEffect or HasCorneredEffect.
            return Rules.Any(rule => rule.Trigger.IsAttack() || rule.GameplayAction.IsAttackActionWithAfterAttackAction()) && !HasBackstabEffect() && !HasCorneredEffect();
        }

        public bool HasHitEffect()
        {
            return Rules.Any(rule => rule.Trigger.IsHit());
        }

        public bool HasRiposteEffect()
        {
            return Rules.Any(rule => rule.Trigger.IsRiposte());
        }

        public bool HasBackstabEffect()
        {
            // A card counts as backstab either through a rule's trigger or through an action that
            // references backstab; both scans run before the results are combined.
            var triggerIsBackstab = Rules.Any(rule => rule.Trigger.IsBackstab());
            var ruleIsReferencingBackstab = Rules.Any(rule => rule.GameplayAction.IsReferencingBackstab());
            return triggerIsBackstab || ruleIsReferencingBackstab;
        }

        public bool HasCorneredEffect()
        {
            return Rules.Any(rule => rule.Trigger.IsCorneredOpponent());
        }

        public bool HasGuardEffect()
        {
            return Rules.Any(rule => rule.Trigger.IsGuard());
        }

        public bool HasRandomTeleportAtBeginningOfTurn()
        {
            // Both conditions must hold on the same rule, not on two different rules.
            return Rules.Any(rule => rule.Trigger.IsBeginningOfTurn() && rule.GameplayAction.IsRandomTeleport());
        }

        public bool CanBePlayedBy(CharacterClassType characterClass)
        {
            // Class None means playable by any class; otherwise the class must match exactly, so a
            // card left at the default Any passes only when characterClass is Any itself.
            return Class == CharacterClassType.None || Class == characterClass;
        }

        public bool ContainsStringInNameOrDescription(string str)
        {
            // Lowercases the localized name and description but not str, so a search only matches
            // case-insensitively when the caller passes lowercase text.
            return Name.ToLower().Contains(str) || CardDescription.ToLower().Contains(str);
        }

        public int GetAttackValue()
        {
            // Takes the first rule whose trigger is a CardAbilityTriggerHolder and whose action is
            // an AttackGameplayActionHolder; returns 0 when no rule qualifies. GetAttackRange uses
            // the same selection.
            return Rules.Where(rule => rule.Trigger is CardAbilityTriggerHolder && rule.GameplayAction is AttackGameplayActionHolder)
                .Select(rule => ((AttackGameplayActionHolder)rule.GameplayAction).Value).FirstOrDefault();
        }

        public int GetAttackRange()
        {
            return Rules.Where(rule => rule.Trigger is CardAbilityTriggerHolder && rule.GameplayAction is AttackGameplayActionHolder)
                .Select(rule => ((AttackGameplayActionHolder)rule.GameplayAction).Range).FirstOrDefault();
        }

        public bool CanGiveCardAbility(CardAbilities ability)
        {
            return Rules.Any(rule => rule.GameplayAction.CanGiveCardAbility(ability));
        }

        public bool CanHeal()
        {
            return Rules.Any(rule => rule.GameplayAction.CanHeal());
        }

        public bool HasContactRequirement()
        {
            // A distance requirement counts as contact only when both its minimum and maximum
            // distance are 1, as checked by IsContactRequirement.
            return Rules.Any(rule => rule.LaunchRequirement is DistanceRequirementHolder && IsContactRequirement((DistanceRequirementHolder)rule.LaunchRequirement));
        }

        public bool HasCharacterStatusRequirement(GameplayActions.CharacterStatus status)
        {
            // Checks requirements and triggers; IsReferencingCharacterStatus adds the actions on
            // top of this.
            var launchRequirementUsesStatus = Rules.Any(rule => rule.LaunchRequirement != null && rule.LaunchRequirement.HasCharacterStatusRequirement(status));
            var triggerUsesStatus = Rules.Any(rule => rule.Trigger.HasCharacterStatusReference(status));
            return launchRequirementUsesStatus || triggerUsesStatus;
        }

        public GameplayActions.CharacterStatus GetCharacterStatusModifier()
        {
            // Random status actions are skipped; the first remaining status action wins, and the
            // default CharacterStatus value is returned when there is none.
            return Rules.Where(rule => rule.GameplayAction is StatusGameplayActionHolder && !rule.RandomAction).Select(rule => ((StatusGameplayActionHolder)rule.GameplayAction).Status).FirstOrDefault();
        }

        private bool IsContactRequirement(DistanceRequirementHolder distanceRequirementHolder)
        {
            return distanceRequirementHolder.MininumDistance == 1 && distanceRequirementHolder.MaxinumDistance == 1;
        }

        public bool IsReferencingCardStatus(CardStatus status)
        {
            // True if any of the three private scans finds the status as a requirement, as
            // something an action inflicts, or as something an action references.
            return HasCardStatusAsRequirement(status) || CanInflictCardStatus(status) || HasActionReferencingCardStatus(status);
        }

        private bool HasCardStatusAsRequirement(CardStatus status)
        {
            return Rules.Any(rule => rule.LaunchRequirement is StatusRequirementHolder && ((StatusRequirementHolder)rule.LaunchRequirement).CardStatus == status);
        }

        private bool CanInflictCardStatus(CardStatus status)
        {
            return Rules.Any(rule => rule.GameplayAction.CanInflictCardStatus(status));
        }

        private bool HasActionReferencingCardStatus(CardStatus status)
        {
            return Rules.Any(rule => rule.GameplayAction.IsReferencingCardStatus(status));
        }

        public bool IsReferencingCharacterStatus(GameplayActions.CharacterStatus status)
        {
            return HasCharacterStatusRequirement(status) || HasActionReferencingCharacterStatus(status);
        }

        private bool HasActionReferencingCharacterStatus(GameplayActions.CharacterStatus status)
        {
            return Rules.Any(rule => rule.GameplayAction.IsReferencingCharacterStatus(status));
        }
    }
}
