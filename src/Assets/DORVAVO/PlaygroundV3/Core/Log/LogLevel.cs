/*
 * Severities ordered from kDebug 0 to kError 3, followed by kNone at 4.
 */
namespace Playground
{
  public enum LogLevel
  {
    kDebug,
    kInfo,
    kWarning,
    kError,
    kNone
  }
}
