/*
 * Callback type taking an OnlineRequest and an untyped object payload.
 */
namespace Assets.Scripts.NetworkClasses
{
  public delegate void OnlineCallback(OnlineRequest request, object data);
}
