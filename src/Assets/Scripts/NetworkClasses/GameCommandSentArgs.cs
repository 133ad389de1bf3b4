/*
 * Event payload carrying the time a game command was sent or treated.
 */
using System;
namespace Assets.Scripts.NetworkClasses
{
    public class GameCommandSentArgs: EventArgs
    {
        public DateTime ReferenceTime { get; set; }
    }
}
