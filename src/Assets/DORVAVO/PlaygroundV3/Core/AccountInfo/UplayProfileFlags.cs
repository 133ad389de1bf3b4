/*
 * Bit flags; kAll is 7, the OR of kAvatar 1, kProfileInfo 2 and kConnection 4.
 */
namespace Playground
{
  public enum UplayProfileFlags
  {
    kNone = 0,
    kAvatar = 1,
    kProfileInfo = 2,
    kConnection = 4,
    kAll = 7,
  }
}
