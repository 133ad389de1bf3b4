/*
 * Turn begin or end marker; Begin is zero, the default.
 */
namespace Assets.Scripts.Triggers
{
    public enum TurnEventType
    {
        Begin,
        End
    }
}
