namespace Assets.Scripts
{
    public class CardPaidAbilityActivatedArgs : SlotCardEventArgs
    { }
}
