/*
 * Splits a profile into an open dictionary of named values (pub) and a typed
 * NodeProfileSecuredData block (sec), both created empty.
 */
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class NodeProfileData
    {
        public Dictionary<string, object> pub = new Dictionary<string, object>();
        public NodeProfileSecuredData sec = new NodeProfileSecuredData();
    }
}
