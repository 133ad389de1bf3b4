/*
 * Relationship bit flags, kAll being 1|2|4; inside Playground this name hides System.Enum.
 */
using System;

namespace Playground
{
  public enum Enum
  {
    kPendingSentInvite = 1,
    kPendingReceivedInvite = 2,
    kFriends = 4,
    kAll = 7
  }
}
