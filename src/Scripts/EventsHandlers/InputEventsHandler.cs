/*
 * Static hub that relays input on characters, 3D cards and slots to any subscriber. Input code
 * calls an On* method, which raises the matching event only if it has at least one handler.
 * Handlers run synchronously in subscription order, on the caller's thread. Because the events are
 * static, they keep their subscribers referenced until those subscribers unsubscribe.
 */
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;

namespace Assets.Scripts.EventsHandlers
{
	public class InputEventsHandler
	{
		/// <summary>
		/// Signature shared by the three character events. The card events use CardHandler, whose
		/// On* raisers pass a GraphicCard3d.
		/// </summary>
		public delegate void CharacterHandler(RabbidCharacter rabbid);
		public static event CharacterHandler CharacterStatusLongPressed;
		public static event CharacterHandler CharacterStatusReleased;
		public static event CharacterHandler CharacterPressed;

		public static event CardHandler CardTapped;
		public static event CardHandler CardEntered;
		public static event CardHandler CardUnselected;

		/// <summary>
		/// One signature for all six slot events, so a handler written for one can be attached to
		/// any of them.
		/// </summary>
		public delegate void SlotHandler(GraphicSlot slot);
		public static event SlotHandler SlotTapped;
		public static event SlotHandler SlotPanBegan;
		public static event SlotHandler SlotPanned;
		public static event SlotHandler SlotInvalidPanned;
		public static event SlotHandler SlotDown;
		public static event SlotHandler SlotUp;

		public static void OnCharacterStatusLongPressed(RabbidCharacter rabbid)
		{
			// The null check makes raising with no subscribers a no-op rather than a
			// NullReferenceException. Every On* method below follows the same pattern.
			if (CharacterStatusLongPressed != null)
			{
				CharacterStatusLongPressed(rabbid);
			}
		}

		public static void OnCharacterStatusReleased(RabbidCharacter rabbid)
		{
			if (CharacterStatusReleased != null)
			{
				CharacterStatusReleased(rabbid);
			}
		}

		public static void OnCharacterPressed(RabbidCharacter rabbid)
		{
			if (CharacterPressed != null)
			{
				CharacterPressed(rabbid);
			}
		}

		public static void OnCardTapped(GraphicCard3d card)
		{
			if (CardTapped != null)
			{
				CardTapped(card);
			}
		}

		public static void OnCardEntered(GraphicCard3d card)
		{
			if (CardEntered != null)
			{
				CardEntered(card);
			}
		}

		public static void OnCardUnselected(GraphicCard3d card)
		{
			if (CardUnselected != null)
			{
				CardUnselected(card);
			}
		}

		public static void OnSlotTapped(GraphicSlot slot)
		{
			if (SlotTapped != null)
			{
				SlotTapped(slot);
			}
		}

		public static void OnSlotPanBegan(GraphicSlot slot)
		{
			if (SlotPanBegan != null)
			{
				SlotPanBegan(slot);
			}
		}

		public static void OnSlotPanned(GraphicSlot slot)
		{
			if (SlotPanned != null)
			{
				SlotPanned(slot);
			}
		}

		public static void OnSlotInvalidPanned(GraphicSlot slot)
		{
			if (SlotInvalidPanned != null)
			{
				SlotInvalidPanned(slot);
			}
		}

		public static void OnSlotDown(GraphicSlot slot)
		{
			if (SlotDown != null)
			{
				SlotDown(slot);
			}
		}

		public static void OnSlotUp(GraphicSlot slot)
		{
			if (SlotUp != null)
			{
				SlotUp(slot);
			}
		}
	}
}
