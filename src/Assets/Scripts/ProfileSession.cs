/*
 * Chooses which session type to build. When Globals.IsRunningOnMobile is true it returns an
 * MSDK-backed session, otherwise a plain ProfileSession.
 */
using System;
using Assets.Scripts;
using UnityEngine;
using Assets.Scripts.NetworkClasses;
using Object = UnityEngine.Object;

namespace Assets.Scripts
{
    public class ProfileSessionFactory
    {
        /// <summary>
        /// The optional profile, null by default, goes unchanged to whichever constructor runs.
        /// </summary>
        public static ProfileSession spawn(NodeProfile profile = null)
        {
            if (Globals.IsRunningOnMobile())
            {
                return new ProfileSessionWithMSDK(profile);
            }
            return new ProfileSession(profile);
        }
    }
}
