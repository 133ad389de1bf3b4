/*
 * Board slots that each hold at most one card; each subclass sets its SlotType in the constructor,
 * and IsHoldingCard is a null check on Card.
 */
namespace Assets.Scripts
{
    public abstract class Slot
    {
        public SlotType Type { get; set; }
        public Card Card { get; set; }

        public bool IsHoldingCard { get { return Card != null; } }
    }

    public class WeaponSlot : Slot
    {
        public WeaponSlot()
        {
            Type = SlotType.Weapon;
        }
    }

    public class StanceSlot : Slot
    {
        public StanceSlot()
        {
            Type = SlotType.Stance;
        }
    }

    public class ItemSlot : Slot
    {
        public ItemSlot()
        {
            Type = SlotType.Item;
        }
    }
}
