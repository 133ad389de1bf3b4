/*
 * Payload describing a deck's composition and state; the creation time is stored as text in
 * CreationDate, written through the set-only CreationDateString.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
    public class DeckCompoData : CustomTrackingEventDataCommon
    {
        public string CreationDate;

        public string DeckId {get;set;}
        public string DeckName {get;set;}
        public int Class {get;set;}
        public bool IsValid {get;set;}
        public int EditionNb {get;set;}
        public string Composition {get;set;}

        public DateTime CreationDateString {
            set
            {
                CreationDate = value.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
        }
    }
}
