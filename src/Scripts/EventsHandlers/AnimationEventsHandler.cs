using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.Common;

namespace Assets.Scripts.EventsHandlers
{
	public static class AnimationEventsHandler
	{
		public delegate void GraphicEventHandler(GraphicEvent graphicEvent);
		public delegate void CardIdHandler(int cardId);
		public delegate void PlayerHandler(ActorType player);
		public delegate void AnimationHandler();

		public static event CardHandler HandCardInitialized;
		public static event CardIdHandler CardPlayedAnimationEnded;
		public static event PlayerHandler PlayerEndTurnAnimationEnded;
		public static event GraphicEventHandler RabbidMoveAnimationEnded;
		public static event GraphicEventHandler OpponentCardZoomEnded;
		public static event GraphicEventHandler FuryAnimationEnded;
		public static event GraphicEventHandler CharacterEnergyUnlocked;
		public static event GraphicEventHandler FuryUnlocked;
		public static event AnimationHandler AttackSequenceAnimationStarted;
		public static event AnimationHandler AttackSequenceAnimationEnded;

		public static void OnHandCardInitialized(GraphicCard3d card)
		{
			if (HandCardInitialized != null)
			{
				HandCardInitialized(card);
			}
		}

		public static void OnCardPlayedAnimationEnded(int cardId)
		{
			if (CardPlayedAnimationEnded != null)
			{
				CardPlayedAnimationEnded(cardId);
			}
		}

		public static void OnPlayerEndTurnAnimationEnded(ActorType player)
		{
			if (PlayerEndTurnAnimationEnded != null)
			{
				PlayerEndTurnAnimationEnded(player);
			}
		}

		public static void OnRabbidMoveAnimationEnded(GraphicEvent graphicEvent)
		{
			if (RabbidMoveAnimationEnded != null)
			{
				RabbidMoveAnimationEnded(graphicEvent);
			}
		}

		public static void OnOpponentCardZoomEnded(GraphicEvent graphicEvent)
		{
			if (OpponentCardZoomEnded != null)
			{
				OpponentCardZoomEnded(graphicEvent);
			}
		}

		public static void OnFuryAnimationEnded(GraphicEvent graphicEvent)
		{
			if (FuryAnimationEnded != null)
			{
				FuryAnimationEnded(graphicEvent);
			}
		}

		public static void OnCharacterEnergyUnlocked(GraphicEvent graphicEvent)
		{
			if (CharacterEnergyUnlocked != null)
			{
				CharacterEnergyUnlocked(graphicEvent);
			}
		}

		public static void OnFuryUnlocked(GraphicEvent graphicEvent)
		{
			if (FuryUnlocked != null)
			{
				FuryUnlocked(graphicEvent);
			}
		}

		public static void OnAttackSequenceAnimationStarted()
		{
			if (AttackSequenceAnimationStarted != null)
			{
				AttackSequenceAnimationStarted();
			}
		}

		public static void OnAttackSequenceAnimationEnded()
		{
			if (AttackSequenceAnimationEnded != null)
			{
				AttackSequenceAnimationEnded();
			}
		}
	}
}
