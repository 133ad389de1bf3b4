/*
 * Tutorial action data pairing a HudElements value with a Boolean pulse on/off flag.
 */
using System;

namespace Assets.Scripts
{
    public class MakeHudElementsPulseTutorialAction : TutorialAction
    {
        public HudElements Elements { get; set; }
        public Boolean Pulse { get; set; }
    }
}
