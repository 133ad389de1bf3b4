/*
 * Result of a profile command check; Valid (0) is the only named member, so a default value is
 * Valid.
 */
namespace Assets.Scripts
{
    public enum ProfileCommandValidity
    {
        Valid,
    }
}
