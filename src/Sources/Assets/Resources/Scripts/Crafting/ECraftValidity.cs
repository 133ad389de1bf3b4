/*
 * Result of a craft check; Valid is 0, and each other member is a refusal reason.
 */
namespace Assets.Scripts.Crafting
{
    public enum ECraftValidity
    {
        Valid,
        NewbieCard,
        AlreadyOwnTwoCopies,
        UnownedCard,
        NotEnoughCraftCurrency
    }
}
