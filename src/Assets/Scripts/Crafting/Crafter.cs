using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Crafting
{
    /// <summary>
    /// Creates cards with the craft currency and destroys cards for craft currency, at the craft values of their rarity
    /// </summary>
    public class Crafter
    {
        private const int MaxCopiesPerAlternateRarity = 2;

        private readonly NodeProfile _profile;

        public Crafter(NodeProfile profile)
        {
            _profile = profile;
        }

        public ECraftValidity GetCardCreationValidity(CardHolder card, bool isFoil)
        {
            if (!card.IsCreable)
            {
                return ECraftValidity.NewbieCard;
            }

            if (GetOwnedQuantity(card, isFoil) >= MaxCopiesPerAlternateRarity)
            {
                return ECraftValidity.AlreadyOwnTwoCopies;
            }

            if (_profile.CraftCurrency < GetCraftCreationCost(card, isFoil))
            {
                return ECraftValidity.NotEnoughCraftCurrency;
            }

            return ECraftValidity.Valid;
        }

        public ECraftValidity GetCardDestructionValidity(CardHolder card, bool isFoil)
        {
            if (!card.IsDestroyable)
            {
                return ECraftValidity.NewbieCard;
            }

            if (GetOwnedQuantity(card, isFoil) == 0)
            {
                return ECraftValidity.UnownedCard;
            }

            return ECraftValidity.Valid;
        }

        public int GetCraftCreationCost(CardHolder card, bool isFoil)
        {
            return isFoil ? Globals.CraftDatabase.GetCraftCreationFoilCost(card.Rarity) : Globals.CraftDatabase.GetCraftCreationCost(card.Rarity);
        }

        public int GetCraftDestructionReward(CardHolder card, bool isFoil)
        {
            return isFoil ? Globals.CraftDatabase.GetCraftDestructionFoilReward(card.Rarity) : Globals.CraftDatabase.GetCraftDestructionReward(card.Rarity);
        }

        public void CreateCard(CardHolder card, bool isFoil, EventHandler<NodeProfileEventArgs> callback)
        {
            var command = new CreateCardProfileCommand { CardId = card.DatabaseId, IsFoilCard = isFoil };
            Menu.ClientProfileSession.RequestProfileCommand(command, callback);
        }

        public void DestroyCard(CardHolder card, bool isFoil, EventHandler<NodeProfileEventArgs> callback)
        {
            var command = new DestroyCardProfileCommand { CardId = card.DatabaseId, IsFoilCard = isFoil };
            Menu.ClientProfileSession.RequestProfileCommand(command, callback);
        }

        private int GetOwnedQuantity(CardHolder card, bool isFoil)
        {
            return _profile.CardsCollection.GetCardQuantity(card.DatabaseId, isFoil ? CardAlternateRarity.Foil : CardAlternateRarity.Regular);
        }
    }
}
