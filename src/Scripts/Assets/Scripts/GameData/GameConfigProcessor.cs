/*
 * Applies a server-side game config flag to local databases. Init stores the current GameConfig
 * and, when a game config online service exists, subscribes to its completion event and starts
 * retrieval. When retrieval completes, the release flag in the stored config decides whether every
 * Scientist card and class is marked as unreleased and whether GameTools treats Scientist as
 * unplayable. With no service registered, the flags are never applied.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class GameConfigProcessor
    {
        /// <summary>
        /// Also acts as the run-once guard for Init.
        /// </summary>
        private static GameConfig _gc;
        private static bool _releaseScientist;

        static public void Init()
        {
            // Later calls return here, so the handler is not subscribed twice; if getCurrent
            // returned null, a later call runs the setup again.
            if (_gc != null)
            {
               return;
            }

            _gc = GameConfig.getCurrent();
            GameConfigService serviceGc = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.GAMECFG) as GameConfigService;
            if( serviceGc != null )
            {
                serviceGc.RetrieveGameConfigCompleted += GameConfigRetrievedHandler;
                serviceGc.RetrieveGameConfig();
            }
        }

        static private void ReleaseScientistHandler( bool b )
        {
            // The field starts false, so a first call with true logs and a first call with false
            // does not.
            bool oldValue = _releaseScientist;
            _releaseScientist = b;
            if( oldValue != _releaseScientist )
            {
                Logger.Log( "[GameConfig] ReleaseScientist: {value: "+b+"}" );
            }
            // The override flags are rewritten on every call, even when the value did not change.
            List<CardHolder> allCards = Globals.CardsDatabase.Cards;
            foreach(var card in allCards)
            {
                if(card.Class == CharacterClassType.Scientist)
                {
                    // Inverted: releaseScientist true clears the unreleased override, false sets
                    // it.
                    card.IsOverriddenAsUnreleased = ! b;
                }
            }

            List<CharacterClass> allClasses = Globals.CharacterClassesDatabase.CharacterClasses;
            foreach(var clss in allClasses)
            {
                if(clss.Class == CharacterClassType.Scientist)
                {
                    clss.IsOverriddenAsUnreleased = ! b;
                }
            }

            GameTools.IsScientistOverriddenAsUnplayable = ! b;
        }

        static private void GameConfigRetrievedHandler(object sender, EventArgs e)
        {
            // Reads the config object captured in Init, not anything from the event arguments.
            ReleaseScientistHandler( _gc.releaseScientist );
        }

    }
}
