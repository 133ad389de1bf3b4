using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class DrawGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private DrawGameplayActionHolder _infos;

        [fsProperty, SerializeField]
        private bool _isHitConsequence;

        public bool IsHitConsequence { get { return _isHitConsequence; } set { _isHitConsequence = value; } }

        public int Count { get { return _infos.Count; } }

        public CardType CardType { get { return _infos.CardType; } }

        public bool AtRandom { get { return _infos.AtRandom; } }

        public bool RefillHand { get { return _infos.RefillHand; } }

        public CardPileType FromPile { get { return _infos.FromPile; } }

        public CardPileType ToPile { get { return _infos.ToPile; } }

        public bool UseBottomOfPile { get { return _infos.UseBottomOfPile; } }

        public bool PlayItForFree { get { return _infos.PlayItForFree; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as DrawGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            if (_infos.TargetPlayer != PlayerType.Player)
                return false; // pour l'instant friendly fumble only

            // piocher dans main ou pion de blessure soit nécessite une carte dans la pile correspondante
            if (_infos.FromPile == CardPileType.Hand || _infos.FromPile == CardPileType.WoundPile)
                return !gameSession.HasPlayerValidCardTypeInGivenPile(TargetActor, _infos.CardType, _infos.FromPile);
            return false; // dans tous les autres cas c'est réussi et la pioche ne fait rien pour le moment
        }
    }
}
