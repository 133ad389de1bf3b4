/*
 * Ties one trigger to one action and reacts to game events: OnGameEvent skips a burn effect that
 * is already used up, asks the trigger whether the event activates it, raises TriggerActivated,
 * checks the optional launch requirement, and then launches the action or fumbles. RegisterOwner
 * sets the owner that each launch uses to re-aim the action's targets; until it is called, _owner
 * keeps its enum default. A burn effect fires once, then stays consumed until ResetInternalFlags
 * clears the flag. Clone returns a copy with its own trigger, action and requirement and with no
 * event subscribers.
 */
using Assets.Scripts;
using Assets.Scripts.GameplayActions;
using System;
using System.Linq;

namespace Assets.Scripts
{
	public class TriggerActivatedArgs : EventArgs
	{
		#region Fields

		private Trigger _trigger;
		#endregion

		#region Accessors

		public Trigger Trigger 
		{
			get { return _trigger; }
			set { _trigger = value; }
		}

		#endregion
	}

	public class ActionLaunchedArgs : EventArgs
	{
		#region Fields

		private GameplayAction _action;
		#endregion

		#region Accessors

		public GameplayAction Action 
		{
			get { return _action; }
			set { _action = value; }
		}

		#endregion
	}

	public class GameplayRule : ICloneable
	{
		#region Events
		public event EventHandler<TriggerActivatedArgs> TriggerActivated;
		public event EventHandler<ActionLaunchedArgs>	ActionLaunched;
		#endregion

		#region Fields
		
		private Trigger 			_trigger;
		private GameplayAction 		_action;
		/// <summary>
		/// When true, the rule is one-shot: after its first activation, OnGameEvent ignores it.
		/// </summary>
		private bool 				_burnEffect;
		private LaunchRequirement 	_requirement;

		private ActorType _owner;
		
		/// <summary>
		/// Set by every launch, including a fumble, and by ForceConsumeBurnEffect. Only
		/// ResetInternalFlags clears it.
		/// </summary>
		private bool _hasBeenTriggeredAtLeastOnce;
		
		#endregion
		
		#region GameplayRule()
		public GameplayRule(Trigger trigger, GameplayAction action, bool isBurnEffect, LaunchRequirement requirement)
		{
			Trigger = trigger;
			Action = action;
			_burnEffect = isBurnEffect;

			_requirement = requirement;

			ResetInternalFlags();
		}
		#endregion
		
		#region Accessors
		public Trigger Trigger 
		{
			get { return _trigger; }
			set { _trigger = value; }
		}
		
		public GameplayAction Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public LaunchRequirement Requirement
		{
			get { return _requirement; }
			set { _requirement = value; }
		}
		
		public bool HasBeenTriggeredAtLeastOnce { get { return _hasBeenTriggeredAtLeastOnce; } }
		public bool BurnEffect { get { return _burnEffect; } }
		#endregion

		#region Cloneable Related Methods

		public object Clone()
		{
			var clone = (GameplayRule)MemberwiseClone();
			clone.OnAfterClone();
			return clone;
		}

		/// <summary>
		/// MemberwiseClone shares the event delegates and component references. Clearing the events
		/// keeps the clone from notifying the original's subscribers. Cloning the parts keeps a
		/// later RegisterOwner or retarget on the clone from changing the original. The triggered
		/// flag is copied as it is.
		/// </summary>
		private void OnAfterClone()
		{
			TriggerActivated = null;
			ActionLaunched = null;

			_trigger = (Trigger)_trigger.Clone();
			_action = (GameplayAction)_action.Clone();

			if (_requirement != null)
			{
				_requirement = (LaunchRequirement)_requirement.Clone();
			}
		}
		#endregion

		#region Rule Related Methods

		public void RegisterOwner(ActorType owner)
		{
			// Only the two player actor types may own a rule; any other value throws.
			if (owner != ActorType.Player1 && owner != ActorType.Player2)
			{
				throw new ArgumentException("owner");
			}

			_owner = owner;

			Trigger.RegisterOwnerPlayer(owner);
			Action.RegisterOwnerPlayer(owner);

			if (_requirement != null)
			{
				_requirement.RegisterOwnerPlayer(owner);
			}
		}
		
		/// <summary>
		/// Returns true whenever the trigger fires, even if the action then fumbles. It returns
		/// false only for a consumed burn effect or a non-matching event.
		/// </summary>
		public bool OnGameEvent(GameplayEventArgs eventArguments)
		{
			if (IsAnAlreadyConsumedBurnEffect())
			{
				return false;
			}
			
			if (!Trigger.IsActivatedBy(eventArguments))
			{
				return false;
			}
			
			// Raised before the requirement check, so subscribers see the activation even when the
			// launch fumbles.
			OnTriggerActivated(new TriggerActivatedArgs{ Trigger = _trigger });

			var requirementOk = HasNoInvalidRequirement(eventArguments.GameSession);
			
			LaunchAction(fumble: !requirementOk);
			
			return true;	
		}
		
		public bool HasNoInvalidRequirement(GameSession gameSession)
		{
			// A rule with no requirement is always valid.
			return ((_requirement == null) || (_requirement.IsValid(gameSession)));
		}
		
		private void LaunchAction(bool fumble)
		{
			// Targets are re-aimed at every activation, even on a fumble.
			Action.ChangeTargetsBasedOnOwner(_owner);
			
			if (!fumble)
			{
				OnActionLaunched(new ActionLaunchedArgs{ Action = _action });
				
				Action.Launch();
			}
			else
			{
			}
			
			// A fumble still counts as a trigger, so a burn rule that fumbles is consumed.
			_hasBeenTriggeredAtLeastOnce = true;
		}
		
		public void RegisterObserverOnActions(GameplayAction.GameActionHandler handler)
		{
			Action.RegisterObserver(handler);
		}
		
		public void UnregisterObserverOnActions(GameplayAction.GameActionHandler handler)
		{
			Action.UnregisterObserver(handler);
		}
		#endregion
		
		#region Burn Effect Related Methods
		public bool HasABurnEffect()
		{
			return _burnEffect;
		}
		
		public bool IsAnAlreadyConsumedBurnEffect()
		{
			return (_burnEffect && _hasBeenTriggeredAtLeastOnce);
		}
		
		public bool HasARemainingBurnEffect()
		{
			return (_burnEffect && !_hasBeenTriggeredAtLeastOnce);
		}
		
		public void ResetInternalFlags()
		{
			_hasBeenTriggeredAtLeastOnce = false;
		}
		
		#endregion
		
		#region Misc. Methods
		
		public bool HasPayableAbility()
		{
			var cardAbility = Trigger as Assets.Scripts.Triggers.CardAbilityTrigger;
			return ((cardAbility != null) && cardAbility.IsPaidAbility);
		}
		
		public bool HasEquipAbility()
		{
			return (Trigger is Assets.Scripts.Triggers.EquipTrigger);
		}
		
		public bool DoesInflictCombatDamage()
		{
			return Action.DoesInflictDamage();
		}

		public void ForceConsumeBurnEffect()
		{
			_hasBeenTriggeredAtLeastOnce = true;
		}
		#endregion

		#region Cheats

		/// <summary>
		/// Without RandomAction, only the main action is checked. With it, the rule fumbles only if
		/// the main action and every additional action would fumble. An empty additional list makes
		/// All return true, so the result then depends on the main action alone.
		/// </summary>
		public bool WillFumble (GameSession gameSession)
		{
			// If the random action flag is true, we consider that the additional actions are designed to lead to a global failure.
			if (!_action.RandomAction)
				return _action.WillFumble(gameSession);
			
			return _action.WillFumble(gameSession) && _action.AdditionalActions.All((additionalAction) => additionalAction.WillFumble(gameSession));
		}

		#endregion

		#region Event Handling Related Methods

		private void OnTriggerActivated(TriggerActivatedArgs args)
		{
			var handler = TriggerActivated;

			if (handler != null)
			{
				handler(this, args);
			}
		}

		private void OnActionLaunched(ActionLaunchedArgs args)
		{
			var handler = ActionLaunched;

			if (handler != null)
			{
				handler(this, args);
			}
		}
		#endregion
	}
}
