/*
 * Effect kinds, where Spawn (0) is the only named member.
 */
namespace Assets.Scripts.Mono
{
    public enum FxType
    {
        Spawn,
    }
}
