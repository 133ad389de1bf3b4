using Assets.Scripts.DataHolders;

namespace Assets.Scripts
{
    public static class GameTools
    {
        private static bool _isScientistOverriddenAsUnplayable;

        public static bool IsScientistOverriddenAsUnplayable
        {
            get { return _isScientistOverriddenAsUnplayable; }
            set { _isScientistOverriddenAsUnplayable = value; }
        }

        public static ActorType GetOtherPlayer(this ActorType player)
        {
            switch (player)
            {
                case ActorType.Player1:
                    return ActorType.Player2;
                case ActorType.Player2:
                    return ActorType.Player1;
                default:
                    return ActorType.Invalid;
            }
        }

        public static bool IsValidPlayer(ActorType player)
        {
            return player == ActorType.Player1 || player == ActorType.Player2;
        }

        public static bool IsEquipementCardType(CardType cardType)
        {
            return cardType == CardType.Weapon || cardType == CardType.Stance || cardType == CardType.Item;
        }

        public static bool DoesAttackFlagsMatchAttackType(AttackFlags attackFlags, AttackType attackType)
        {
            switch (attackType)
            {
                case AttackType.Any:
                    return true;
                case AttackType.Backstab:
                    return attackFlags.Has(AttackFlags.Backstab);
                case AttackType.Front:
                    return attackFlags.Has(AttackFlags.Front);
                case AttackType.Back:
                    return attackFlags.Has(AttackFlags.Back);
                case AttackType.Cornered:
                    return attackFlags.Has(AttackFlags.Cornered);
                case AttackType.Ranged:
                    return attackFlags.Has(AttackFlags.Ranged);
                case AttackType.Contact:
                    return attackFlags.Has(AttackFlags.HandToHand);
                case AttackType.Centered:
                    return attackFlags.Has(AttackFlags.Centered);
                default:
                    return false;
            }
        }

        public static bool IsPlayableCharacterClassType(CharacterClassType classType)
        {
            if (classType == CharacterClassType.None || classType == CharacterClassType.Any)
            {
                return false;
            }

            if (classType == CharacterClassType.Scientist && _isScientistOverriddenAsUnplayable)
            {
                return false;
            }

            if (Globals.CharacterClassesDatabase == null)
            {
                return false;
            }

            var characterClass = Globals.CharacterClassesDatabase.GetCharacterClass(classType);
            return characterClass != null && characterClass.Playable;
        }

        public static bool IsRewardableCardSet(CardSet cardSet)
        {
            return cardSet != CardSet.Any && cardSet != CardSet.Unreleased && cardSet != CardSet.Noobie && cardSet != CardSet.StarterPack;
        }
    }
}
