/*
 * Gives the current UTC time as whole milliseconds since the Unix epoch, the form JavaScript
 * timestamps use.
 */
using System;

namespace Assets.Scripts
{
  public static class JsTime
  {
    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetTimestamp()
    {
      return (long) (DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }
  }
}
