/*
 * Request bodies: EventsRequestData wraps a batch of tracking events with the user, game session,
 * player session and space ids they belong to, and LinkProfileRequestData carries one other
 * ticket.
 */
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    class EventsRequestData
    {
        internal class Info
        {
            public string userId;
            public string gameSessionId;
            public string playerSessionId;
            public string spaceId;

            public Info(string userId, string gameSessionId, string playerSessionId, string spaceId)
            {
                this.userId = userId;
                this.gameSessionId = gameSessionId;
                this.playerSessionId = playerSessionId;
                this.spaceId = spaceId;
            }
        }

        public Info info;
        /// <summary>
        /// Typed as the base TrackingEvent, so one list can hold custom and standard events
        /// together.
        /// </summary>
        public List<TrackingEvent> events;

        public EventsRequestData(Info info, List<TrackingEvent> events)
        {
            this.info = info;
            this.events = events;
        }
    }

    class LinkProfileRequestData
    {
        public string otherTicket;

        public LinkProfileRequestData(string otherTicket)
        {
            this.otherTicket = otherTicket;
        }
    }
}
