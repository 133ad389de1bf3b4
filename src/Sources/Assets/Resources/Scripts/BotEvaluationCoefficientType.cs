/*
 * Names the coefficients a bot evaluation uses, from HitPoints (0) through SafetyDistance (7).
 */
namespace Assets.Scripts
{
    public enum BotEvaluationCoefficientType
    {
        HitPoints,
        OpponentHitPoints,
        Distance,
        Equipment,
        OpponentCards,
        RemainingMoves,
        EstimatedDamage,
        SafetyDistance,
    }
}
