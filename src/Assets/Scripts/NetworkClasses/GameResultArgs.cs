/*
 * Event arguments that carry one player's GameResultInfos, raised once per player when a match
 * ends.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
    public class GameResultArgs : EventArgs
    {
        private GameResultInfos _infos;
        
        public GameResultArgs()
        {

        }

        public GameResultInfos Infos
        {
            get { return _infos; }
            set { _infos = value; }
        }
    }
}
