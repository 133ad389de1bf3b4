/*
 * Tutorial condition data holding a duration in seconds as a Single.
 */
using System;

namespace Assets.Scripts
{
    public class WaitForSecondsTutorialCondition : TutorialCondition
    {
        public Single Seconds { get; set; }
    }
}
