/*
 * Event data that carries a step number together with the MissionStep it refers to.
 */
using System;

namespace Assets.Scripts
{
    public class StepStartedArgs : EventArgs
    {
        public int StepNumber { get; set; }
        public MissionStep Step { get; set; }
    }
}
