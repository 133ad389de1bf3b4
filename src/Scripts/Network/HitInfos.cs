using System;
using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    [System.Serializable]
    public class HitInfos
    {
        public ActorType CharacterHit { get; set; }

        public int Damage { get; set; }

        public DamageType DamageType { get; set; }
        public VisualDamageType VisualDamageType { get; set; }
        public ActorType DamageSource { get; set; }
                                                    //if damageType == Ability alors cardId est valide
        public int CardId { get; set; }
        public AttackFlags AttackFlags { get; set; }

        //pour animer correctement le visuel de l'attaque
        public bool IgnoreGuard { get; set; }
    }
}
