/*
 * Batches tracking events in static lists and sends them through the Ubiservices REST client.
 * SendEvent stamps each event with a sequence number and a UTC time, then appends it to the queue
 * under a lock. A timer calls Flush, which waits until a session with a profile id and a ticket
 * exists. It then fills player ids into every queued event, hands the batch to SendEvents and
 * keeps it as the pending batch. The EventsSent callback clears that batch, and on failure puts it
 * back ahead of newer events. Init must run before anything is sent, and Reset before the first
 * SendEvent.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace Assets.Scripts.NetworkClasses
{
    public class TrackingManager
    {
        /// <summary>
        /// Timer period used after Init and whenever Flush finds no usable session, so acquiring a
        /// session is retried every 5 s.
        /// </summary>
        private const int BATCH_IDLE_INTERVAL = 5000; // in ms
        /// <summary>
        /// Timer period once a session exists, so queued events go out in batches every 30 s.
        /// </summary>
        private const int BATCH_SEND_INTERVAL = 30000; // in ms

        public const string DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";

        /// <summary>
        /// Raised from Flush when a usable session is first stored; Term does not clear _session,
        /// so it fires at most once while that session stays set.
        /// </summary>
        public static Action Ready;

        private static UbiservicesRestClient _ubiservices;
        /// <summary>
        /// Serves both as the lock for the two event lists and as the initialized flag, which Init
        /// sets and Term clears.
        /// </summary>
        private static object _cs;
        private static int _seqId;
        /// <summary>
        /// This single array instance is passed to every event, so all events share it by
        /// reference.
        /// </summary>
        private static int[] _contexts;
        private static string _externalToken;
        private static string _gameSessionId;
        private static string _playerSessionId;
        private static VallaraSession _session;
        private static string _playerId;
        /// <summary>
        /// Events waiting for the next Flush; null until the first event is added or after a batch
        /// is handed off.
        /// </summary>
        private static List<TrackingEvent> _queuedEvents;
        /// <summary>
        /// The batch given to SendEvents and not yet confirmed; while non-null, Flush returns
        /// without sending.
        /// </summary>
        private static List<TrackingEvent> _pendingEvents;
        private static Timer _timer;
        /// <summary>
        /// Stored by each Flush and read by eventsSentHandler to decide whether a failed batch is
        /// dropped or requeued.
        /// </summary>
        private static bool _ignoreInCaseOfFailure;
        /// <summary>
        /// Set to false after the first batch is sent, so the diagnostic ids are logged once per
        /// process.
        /// </summary>
        static bool _shouldTraceDebugInfo = true;

        public static bool IsInitialized
        {
            get
            {
                return (_cs != null);
            }
        }

        public static string ExternalToken
        {
            get
            {
                return _externalToken;
            }

            set
            {
                _externalToken = value;
            }
        }

        public static string ProfileId
        {
            get
            {
                return (_session == null) ? null : _session.ProfileId;
            }
        }

        public static string PlayerId
        {
            get
            {
                return _playerId;
            }

            // Logs only when the id goes from empty to non-empty; later changes are stored
            // silently.
            set
            {
                if (string.IsNullOrEmpty(_playerId) && !string.IsNullOrEmpty(value))
                {
                    Logger.Log("TRACKING INFO: PlayerId=" + value + " [THE ONE YOU NEED TO USE ON OUR BACK-OFFICE]");
                }

                _playerId = value;
            }
        }

        /// <summary>
        /// Calling it again returns early because _cs is already set, so handlers are not attached
        /// twice.
        /// </summary>
        public static void Init()
        {
            if (_cs != null)
            {
                return;
            }

            _cs = new object();
            _contexts = new int[1];

            _ubiservices = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.VALLARA) as UbiservicesRestClient;

            _ubiservices.EventsSent += eventsSentHandler;

            _timer = TimerFactory.Spawn(BATCH_IDLE_INTERVAL);
            _timer.Elapsed += tickHandler;
            _timer.Start();
        }

        /// <summary>
        /// Session ids, _seqId and _session survive, so Init can follow without Reset; any unsent
        /// events are discarded.
        /// </summary>
        public static void Term()
        {
            if (_ubiservices != null)
            {
                _ubiservices.EventsSent -= eventsSentHandler;
            }
            _ubiservices = null;
            _queuedEvents = null;
            _pendingEvents = null;
            _cs = null;

            if (_timer != null)
            {
                _timer.Elapsed -= tickHandler;
                _timer.Stop();
                _timer = null;
            }
        }

        /// <summary>
        /// Starts new lowercase GUID session ids and restarts sequence numbering at 0; it is
        /// required before SendEvent, or _SendEvent throws.
        /// </summary>
        public static void Reset()
        {
            _gameSessionId = Guid.NewGuid().ToString().ToLower();
            _playerSessionId = Guid.NewGuid().ToString().ToLower();
            _seqId = 0;
        }

        /// <summary>
        /// Silently does nothing before Init or after Term; the sequence number is consumed only
        /// when an event is actually built.
        /// </summary>
        public static void SendEvent(string type, StandardTrackingEventData standardData, CustomTrackingEventData customData = null)
        {
            if (_ubiservices != null)
            {
                _SendEvent(new StandardTrackingEvent(_seqId++, _contexts, DateTime.UtcNow.ToString(DATETIME_FORMAT), type, standardData, customData));
            }
        }

        public static void SendEvent(string type, CustomTrackingEventData customData)
        {
            if (_ubiservices != null)
            {
                _SendEvent(new CustomTrackingEvent(_seqId++, _contexts, DateTime.UtcNow.ToString(DATETIME_FORMAT), type, customData));
            }
        }

        /// <summary>
        /// The timer calls this every interval; callers can also call it directly, and
        /// ignoreInCaseOfFailure then applies to this batch's result.
        /// </summary>
        public static void Flush(bool ignoreInCaseOfFailure = false)
        {
            if (_ubiservices == null)
            {
                return;
            }

            lock (_cs)
            {
                if (_pendingEvents != null)
                {
                    return;
                }

                _ignoreInCaseOfFailure = ignoreInCaseOfFailure;

                if (_queuedEvents != null && _queuedEvents.Count > 0)
                {
                    // The session is fetched lazily from the mobile or RESTful source and kept
                    // only when both ProfileId and VallaraTicket are present.
                    if (_session == null)
                    {
                        VallaraSession vallaraSession = Globals.IsRunningOnMobile() ? VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH) : VallaraSession.GetInstanceBySource(VallaraSessionSource.RESTFUL);

                        if (!string.IsNullOrEmpty(vallaraSession.ProfileId) && !string.IsNullOrEmpty(vallaraSession.VallaraTicket))
                        {
                            _session = vallaraSession;

                            if (Ready != null)
                            {
                                Ready();
                            }
                        }
                    }

                    if (_session != null)
                    {
                        if (_timer != null)
                        {
                            _timer.Interval = BATCH_SEND_INTERVAL;
                        }

                        VallaraSession mainSession = VallaraSession.MainInstance;
                        // With no main session or user id, the literal text "null" is sent as the
                        // UPlay id.
                        string upId = (mainSession == null || string.IsNullOrEmpty(mainSession.UserId)) ? "null" : mainSession.UserId;
                     
                         // Ids are written at flush time, so each event carries the PlayerId
                         // current when it is sent, not when it was created.
                         foreach (TrackingEvent trackingEvent in _queuedEvents)
                        {
                            if (trackingEvent is StandardTrackingEvent)
                            {
                                StandardTrackingEvent standardTrackingEvent = trackingEvent as StandardTrackingEvent;
                                if (standardTrackingEvent.obj != null)
                                {
                                    standardTrackingEvent.obj.PlayerId = _playerId;
                                    standardTrackingEvent.obj.UPlayId = upId;
                                }
                            }
                            else if (trackingEvent is CustomTrackingEvent)
                            {
                                CustomTrackingEvent customTrackingEvent = trackingEvent as CustomTrackingEvent;
                                if (customTrackingEvent.obj != null)
                                {

                                    customTrackingEvent.obj.PlayerId = _playerId;
                                    customTrackingEvent.obj.UPlayId = upId;
                                }
                            }
                        }
                        
                        if (_shouldTraceDebugInfo)
                        {
                            String deviceId = Globals.IsRunningOnMobile() ? MSDK.DeviceUDID() : NodeProfile.GetHostId();

                            Logger.Log("TRACKING INFO: UbiservicesURL=" + _ubiservices.RootURL);
                            Logger.Log("TRACKING INFO: ProfileId=" + _session.ProfileId + " [THE ONE YOU NEED TO USE ON DNA]");
                            Logger.Log("TRACKING INFO: UPlayId=" + upId + (_session.Source == VallaraSessionSource.MOBILEAUTH ? " [Anonymous]" : " [Uplay]") + " [THAT'S THE USER ID IN UBISERVICES PORTAL]");
                            Logger.Log("TRACKING INFO: DeviceId=" + deviceId + " [WHAT YOU NEED TO USE TO SEND PUSH NOTIFICATION FROM HOUSTON]");
                            
                            _shouldTraceDebugInfo = false;
                        }

                        // The same list instance becomes the pending batch, and the queue is
                        // nulled so events sent from now on start a new list.
                        _ubiservices.SendEvents(_queuedEvents, _gameSessionId, _playerSessionId);

                        _pendingEvents = _queuedEvents;
                        _queuedEvents = null;
                    }
                    else if (_timer != null)
                    {
                        _timer.Interval = BATCH_IDLE_INTERVAL;
                    }
                }
            }
        }

        static void _SendEvent(TrackingEvent e)
        {
            // Both ids come only from Reset, so any event sent before Reset throws here instead of
            // being queued.
            if (string.IsNullOrEmpty(_gameSessionId))
            {
                throw new Exception("Please set GameSessionId first.");
            }

            if (string.IsNullOrEmpty(_playerSessionId))
            {
                throw new Exception("Please set PlayerSessionId first.");
            }

            lock (_cs)
            {
                if (_queuedEvents == null)
                {
                    _queuedEvents = new List<TrackingEvent>();
                }

                _queuedEvents.Add(e);
            }
        }

        static void tickHandler(System.Object source, ElapsedEventArgs e)
        {
            Flush();
        }

        static void eventsSentHandler(object sender, NodeProfileEventArgs e)
        {
            lock (_cs)
            {
                // Example: pending [A, B] fails while [C] was queued meanwhile; the queue becomes
                // [A, B, C], keeping the original order. On success, or when failures are ignored,
                // the batch is simply dropped.
                if (!e.success && !_ignoreInCaseOfFailure && _pendingEvents != null)
                {
                    if (_queuedEvents == null)
                    {
                        _queuedEvents = new List<TrackingEvent>();
                    }

                    foreach (TrackingEvent eventSent in _queuedEvents)
                    {
                        _pendingEvents.Add(eventSent);
                    }

                    _queuedEvents = _pendingEvents;
                }

                // Clearing the pending batch lets the next Flush send again.
                _pendingEvents = null;
            }
        }
    }
}
