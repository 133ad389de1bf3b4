/*
 * Popup kinds: Info (0), Alert (1) or Confirm (2).
 */
namespace Assets.Scripts.Mono.Common
{
    public enum EPopupType
    {
        Info,
        Alert,
        Confirm
    }
}
