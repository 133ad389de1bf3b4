/*
 * Payload types for gameplay events, each deriving from GameplayEventArgs. The mulligan,
 * turn-began and turn-ended types carry no data and only mark which event occurred. The others add
 * settable details such as the starting player, the game result, the unleashed fury card, or a
 * weapon's new attack and range values.
 */
#region Using Directives

#endregion

namespace Assets.Scripts
{
    public class MulliganPerformedArgs : GameplayEventArgs
    { }

    public class GameStartedArgs : GameplayEventArgs
    {
        #region properties

        public ActorType StartingPlayer { get; set; }

        #endregion
    }

    public class GameEndedArgs : GameplayEventArgs
    {
        #region properties

        public GameResultInfos GameResultInfos { get; set; }

        #endregion
    }

    /// <summary>
    /// Shared base for AttackStartedArgs and AttackEndedArgs, so both report the same target, flags
    /// and source card id.
    /// </summary>
    public class AttackEventArgs : GameplayEventArgs
    {
        #region properties

        public ActorType Attacked { get; set; }
        public AttackFlags AttackFlags { get; set; }
        public int SourceCardId { get; set; }

        #endregion
    }

    public class AttackStartedArgs : AttackEventArgs
    { }

    public class AttackEndedArgs : AttackEventArgs
    { }

    public class FuryUnleashedArgs : GameplayEventArgs
    {
        #region properties

        public Card Fury { get; set; }

        #endregion
    }

    public class PlayerTurnBeganArgs : GameplayEventArgs
    { }

    public class PlayerTurnEndedArgs : GameplayEventArgs
    { }

    public class WeaponModifiedArgs : GameplayEventArgs
    {
        #region properties

        public Card Weapon { get; set; }
        public int NewAttackValue { get; set; }
        public int NewRangeValue { get; set; }

        #endregion
    }
}
