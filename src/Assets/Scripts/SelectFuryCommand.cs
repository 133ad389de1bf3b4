/*
 * Holds the index of a chosen fury card for serialization. Validation returns any failure from the
 * base command checks unchanged, then rejects a sender who has already selected a fury.
 */
using UnityEngine;

namespace Assets.Scripts
{
    [System.Serializable]
    public class SelectFuryCommand : PlayerGameCommand
    {
		[FullSerializer.fsProperty]
        [SerializeField]
        private int _furyCardIndex;

        public int FuryCardIndex
        {
            get { return _furyCardIndex; }
            set { _furyCardIndex = value; }
        }

        public override CommandValidity Validate(GameSession gameSession)
        {
            CommandValidity validityServer = base.Validate(gameSession);
            if (validityServer != CommandValidity.Valid)
            {
                return validityServer;
            }

            // Runs only after base validation passes, so a base failure takes precedence over this
            // result.
            if (gameSession.HasAlreadySelectedFury(_sender))
            {
                return CommandValidity.CantSelectFuryTwice;
            }
            // Validate the command for the GameSession
                    return CommandValidity.Valid;
        }
    }
}
