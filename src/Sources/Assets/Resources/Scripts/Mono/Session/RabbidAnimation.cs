/*
 * Animations, from AttackStart (0) through Idle (6).
 */
namespace Assets.Scripts.Mono.Session
{
    public enum RabbidAnimation
    {
        AttackStart,
        Win,
        Lose,
        AttackEnd,
        Hit,
        Summoning,
        Idle,
    }
}
