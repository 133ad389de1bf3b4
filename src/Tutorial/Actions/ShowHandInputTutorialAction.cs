/*
 * Abstract base that gives the board, card and slot hand-input actions a shared text id, float
 * hand speed and screen origin.
 */
using System;

namespace Assets.Scripts
{
    public abstract class ShowHandInputTutorialAction : TutorialAction
    {
        public StringID TextId { get; set; }
        public Single HandSpeed { get; set; }
        public ScreenPosition HandOrigin { get; set; }
    }
}
