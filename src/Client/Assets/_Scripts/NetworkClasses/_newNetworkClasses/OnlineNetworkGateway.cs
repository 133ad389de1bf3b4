/*
 * Relays game commands between the local engine and a shared session over HTTP, using three
 * NodeOnlineService instances. Push sends outgoing commands, poll fetches incoming ones by list
 * index and offset, and sync fetches each participant's last timestamp to judge lag. Outgoing
 * commands get a 64-bit id that is recorded, so polled copies are skipped. Polled commands are
 * deduplicated, server commands are held until a NotifyIdleServerCommand closes a batch, and a
 * coroutine hands everything to RecieveInfos every 0.1 s. Pushes made while the connection is down
 * are stacked and resent on Connection.Up. The constructor starts polling, Init starts processing
 * and sync, and Terminate stops everything.
 */
using UnityEngine;
using System.Collections;
using System;
using BestHTTP;
using System.Collections.Generic;
using FullSerializer;
using Assets.Scripts.NetworkClasses;



	
	/**
     * Network gateway for an online game.
     */
	namespace Assets.Scripts.NetworkClasses
	{
		public class NodeNetworkGateway : NetworkGateway
		{
		    /// <summary>
		    /// Three seconds in DateTime ticks of 100 ns, which is 30,000,000; it is compared with
		    /// DateTime.Now.Ticks.
		    /// </summary>
		    private const long SYNC_INTERVAL = 3 * TimeSpan.TicksPerSecond;    

			private long _bms; // Beginning of the session in milliseconds
			private System.Random _random; // To ensure a decent random, we use the C# random instead of Unity's 

			/// <summary>
			/// The loops in PollCommands, ProcessCommands and Synchronize run only while this is
			/// true. Terminate clears it, and so does DeterminePlayerLatency after more than 90000
			/// ms of lag.
			/// </summary>
			private bool _isAlive;

			// The three services for push commands, polling commands and synchronizing
			private NodeOnlineService _pushService;
			private NodeOnlineService _pollService;
			/// <summary>
			/// Each service keeps its own timeout and retry settings and its own busy state, so a
			/// pending long poll does not block pushes or syncs.
			/// </summary>
			private NodeOnlineService _syncService;

			// At what time the synchronization should happen next
			private long _nextSyncTimestamp;

			// Server commands
			private Queue<GameCommand> _serverCommands;

			// Queue for the commands received from the server, will be sent to the game engine
			private Queue<GameCommand> _receivedQueuedCommands;

			// Queue for commands send while the user is offline
			private List<PushRequestData> _offlineSentCommands;

			// All processed commands' IDs 
			private HashSet<ulong> _processedCommandIds;

			// Coroutines
			private IEnumerator _synchronizeCoroutine;
			private IEnumerator _processCommandsCoroutine;
			private IEnumerator _pollCommandsCoroutine;

			// Index of the next command to retrieve. Incremented at each successful Poll request.
			private int _listOffset;

			/// <summary>
			/// Sent as the token in every push, poll and sync body, so it must be set before those
			/// requests are useful.
			/// </summary>
			public string PlayerToken;

			// Used to lock access for critical sections
			private object _qccs = new object();

			/// <summary>
			/// Index 0 is Player1 and index 1 is Player2; true means the player is treated as
			/// connected. Both start as true.
			/// </summary>
			private bool[] _playerActivity = new bool[2];

			// 1 for player1, 2 for player2 or -1 to let the server decide
			private int _listIndex = -1;

            public NodeNetworkGateway()
            {
                // Milliseconds since DateTime's epoch at construction; Send subtracts it to get
                // each command's session time. The long is cast to int to seed the random
                // generator, which keeps its low 32 bits in the default unchecked context.
                this._bms = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                this._random = new System.Random((int)_bms);
                this._listOffset = 0;

                // Push
                this._pushService = OnlineServiceLocator.CreateOnlineService();
                // This default retry count is not what InternalSend uses, because it passes its
                // own values of 6000 and 9.
                this._pushService.DefaultRetryCount = 3;
                this._pushService.KeepConnectionAlive = true;

                // Poll
                this._pollService = OnlineServiceLocator.CreateOnlineService();
                // The poll gets a much longer timeout than sync's 5000, in the same units.
                this._pollService.DefaultTimeout = 150000;
                this._pollService.KeepConnectionAlive = true;

                // Sync
                this._syncService = OnlineServiceLocator.CreateOnlineService();
                this._syncService.DefaultTimeout = 5000;
                this._syncService.KeepConnectionAlive = true;

                // ID queue to prevent processing the same command more than once
                this._processedCommandIds = new HashSet<ulong>();

                _serverCommands = new Queue<GameCommand>();
                _receivedQueuedCommands = new Queue<GameCommand>();
                _offlineSentCommands = new List<PushRequestData>();
                _nextSyncTimestamp = 0;
                _isAlive = true;

                _playerActivity[0] = true;
                _playerActivity[1] = true;

                _pollCommandsCoroutine = PollCommands();
                // Polling starts in the constructor, before Init. The lookup of _prefab through
                // _giuid therefore needs the prefab for this gateway to exist already.
                _prefab.StartCoroutine(_pollCommandsCoroutine);

                Logger.Log("Session will be hosted on: " + _pollService.RootURL);
            }

            /// <summary>
            /// Shared by every gateway; 1 turns on per-command debug logs for sent and received
            /// commands, and any other value silences them.
            /// </summary>
            public static int ConsoleLogLevel = 1;

            // Alias for a faster access
            private NetworkPrefab _prefab
            {
                // Looked up by _giuid on every access rather than cached, so it reflects whatever
                // the manager holds at that moment.
                get { return NetworkPrefabManager.GetByGIuid(_giuid); }
            }

            private NodeSession _session
            {
                get { return NodeSessionManager.GetByGIuid(_giuid); }
            }
	
            private string _storageKey
            {
                // Throws if no session is registered for _giuid, because _session is dereferenced
                // without a check.
                get { return _session.StorageKey; }
            }

            /// <summary>
            /// Starts delivery and sync and subscribes to connection changes. Until this runs,
            /// polled commands only accumulate in the queues.
            /// </summary>
            public override void Init()
            {
                _processCommandsCoroutine = ProcessCommands();
                _prefab.StartCoroutine(_processCommandsCoroutine);

                _synchronizeCoroutine = Synchronize();
                _prefab.StartCoroutine(_synchronizeCoroutine);

                Connection.Up += OnConnectionUp;
                Connection.Down += OnConnectionDown;
            }

            public override void Terminate()
            {
                // Cleared first so any loop still scheduled exits on its next check.
                _isAlive = false;

                // Remove events
                Connection.Up -= OnConnectionUp;
                Connection.Down -= OnConnectionDown;

                // Delete service
                OnlineServiceLocator.DeleteOnlineService(_pollService);
                OnlineServiceLocator.DeleteOnlineService(_pushService);
                OnlineServiceLocator.DeleteOnlineService(_syncService);

                // Stop coroutine
                _prefab.StopCoroutine(_processCommandsCoroutine);
                _prefab.StopCoroutine(_synchronizeCoroutine);
                _prefab.StopCoroutine(_pollCommandsCoroutine);
            }

            public override void Send(GameCommand commandData)
            {
                // The base decides loop-back; when it applies, the command is delivered locally
                // with no id assigned and nothing sent.
                base.Send(commandData); // Loop-back command logic

                if (ShouldLoopBack)
                {
                    RecieveInfos(commandData);
                    return;
                }

                if (ConsoleLogLevel == 1)
                {
                    commandData.LogDebug("sent", _giuid);
                }

                // Compute actual time span since the beginning of the session
                ulong timeSinceStart = (ulong)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - _bms);

                // Generate 64-bit ID. The low part is the time,
                // the high part holds the sender in its top 2 bits and a random part in the rest.

                uint prefix = 3;
                // Prefix picks the sender code for the top two bits of Hid: Server 0, Player1 1,
                // Player2 2, anything else 3.
                if (commandData.Sender == ActorType.Server)
                {
                    prefix = 0;
                }
                else if (commandData.Sender == ActorType.Player1)
                {
                    prefix = 1;
                }
                else if (commandData.Sender == ActorType.Player2)
                {
                    prefix = 2;
                }

                // Example: sender Player1, 5000 ms into the session, random value 42. Lid is 5000
                // and Hid is 1*1073741824 + 42 = 1073741866. 1073741824 is 2^30, so the prefix
                // fills the top two bits and the random part stays below 2^30 - 1. Lid wraps after
                // uint.MaxValue ms, about 49.7 days.
                commandData.Lid = (uint)(timeSinceStart % uint.MaxValue);
                commandData.Hid = prefix * 1073741824 + (uint)_random.Next(1073741823);

                // Recorded before sending, so if a later poll returns this same command its id is
                // already known and it is skipped.
                _processedCommandIds.Add(commandData.Id);

				string[] tgtIds;

				// Target ids come from the session. AllPlayers addresses the referee and both
				// players, and an unlisted receiver sends with an empty target list.
				switch (commandData.Receiver) {
					case ActorType.Server:
						tgtIds = new string[]{ _session.RefereeId };
						break;
					case ActorType.Player1:
						tgtIds = new string[]{ _session.PlayerIdA };
						break;
					case ActorType.Player2:
						tgtIds = new string[]{ _session.PlayerIdB };
						break;
					case ActorType.AllPlayers:
                        tgtIds = new string[]{ _session.RefereeId, _session.PlayerIdA, _session.PlayerIdB };
						break;
					default:
						tgtIds = new string[]{};
						break;
				}
						
                PushRequestData pushData = new PushRequestData(PlayerToken, _storageKey, commandData, tgtIds);

                // While offline, the push data is stacked and sent later from OnConnectionUp.
                if (Connection.IsUp)
                {
                    InternalSend(pushData);
                }
                else
                {
                    QueueOfflineSentCommand(pushData);
                }
            }

            private void InternalSend(PushRequestData pushData)
            {
                // Any push counts as recent contact, so the next sync is pushed back by three
                // seconds.
                _nextSyncTimestamp = DateTime.Now.Ticks + SYNC_INTERVAL;

                // Explicit timeout 6000 and retry count 9 replace the service defaults for pushes.
                _pushService.Request<PushRequestData>("commands/v1/push", HTTPMethods.Post, pushData, pushCompleteHandler, 6000, 9);
            }

            /// <summary>
            /// Only failures that carry a NodeOnlineServiceError requeue the push. An fsData error
            /// payload is only logged and that command is dropped.
            /// </summary>
            private void pushCompleteHandler(OnlineRequest request, object data)
            {
                if (request.Success)
                {
                    if (ConsoleLogLevel == 1)
                    {
                        Debug.Log("Command sent.");
                    }
                }
                else if (data is fsData)
                {
                    var error = data as fsData;
                    Debug.Log("Error: " + error.AsString);
                }
                else if (data is NodeOnlineServiceError)
                {
                    var error = data as NodeOnlineServiceError;

                    // Requeued even if the connection is still up; it waits in the offline list
                    // until the next Connection.Up event triggers SendOfflineCommands.
                    QueueOfflineSentCommand((PushRequestData)request.Data);
                    Debug.Log("Error: " + error.message);
                }
                else
                {
                    Debug.Log("Unknown error.");
                }
            }

            /// <summary>
            /// Only the locally hosted player is marked disconnected; other players' state comes
            /// from sync results.
            /// </summary>
            private void OnConnectionDown(object sender, EventArgs e)
            {
                Logger.Log("Connection is down ! Notifying UI...");

                // Notify UI that the player is disconnected
                TriggerPlayerActivityChanged(_session.DetermineHostedPlayer(), false);
            }

            private void OnConnectionUp(object sender, EventArgs eventArgs)
            {
                // Stacked commands are resent before the UI hears that the player is back.
                SendOfflineCommands();

                Logger.Log("Connection is up ! Notifying UI...");

                // Notify UI that the player is reconnected
                TriggerPlayerActivityChanged(_session.DetermineHostedPlayer(), true);
            }

            /// <summary>
            /// Sends stacked commands in the order they were queued, then empties the list; each
            /// InternalSend also pushes the next sync further out.
            /// </summary>
            private void SendOfflineCommands()
            {
                Logger.Log(string.Format("Connection is up again ! Sending {0} stacked commands.", _offlineSentCommands.Count));

                foreach (var pushData in _offlineSentCommands)
                {
                    InternalSend(pushData);
                }

                _offlineSentCommands.Clear();
            }

            private void QueueOfflineSentCommand(PushRequestData pushData)
            {
                Logger.Log("Connection is down, stacking push command.");

                _offlineSentCommands.Add(pushData);
            }

            /// <summary>
            /// Checks once per frame and starts a poll only when none is outstanding and the
            /// connection is up. Loop-back ends this coroutine for good.
            /// </summary>
            private IEnumerator PollCommands()
            {
                while (_isAlive)
                {
                    yield return new WaitForEndOfFrame();

                    if (ShouldLoopBack)
                    {
                        yield break;
                    }

                    if (!_pollService.IsBusy && Connection.IsUp)
                    {
                        BeginPollRequest();
                    }
                }
            }
    		
    		private void BeginPollRequest()
    		{
                //< Anticipated null pointer access.
                //< If storageKey has not been broadcasted yet before Poll requests, it should break.

                if (_storageKey == null || _storageKey.Length < 8)
                {
                    return;
                }

                if (ShouldLoopBack)
                {
                    return;
                }

                // A poll counts as contact too, so the next sync is pushed back by three seconds.
                _nextSyncTimestamp = DateTime.Now.Ticks + SYNC_INTERVAL;

                // Determine list index for the request.
                // On low bandwidth, for some reason, getting the list 1 for player2 and reverse is wasting resources 
                // for both user and server. Specifying the index to the backend Node server resolve this issue.

                if (_listIndex == -1)
                {
                    // Chosen once per gateway. Player A asks for list 1 and player B for list 2; a
                    // referee matches neither and keeps -1, which leaves the choice to the server.
                    if (_session.IsPlayerA)
                    {
                        _listIndex = 1;
                    }

                    if (_session.IsPlayerB)
                    {
                        _listIndex = 2;
                    }
                }

                // Any request still pending on the poll service is cancelled before the new one is
                // issued, so only one poll is in flight.
                _pollService.CancelAllRequests();
                _pollService.Request<PollRequestData>("commands/v1/poll", HTTPMethods.Post,
                                                      new PollRequestData(PlayerToken, _storageKey, _listIndex, _listOffset),
                                                      pollCompleteHandler);
    			
    		}
    		
    		/// <summary>
    		/// A successful reply carries a list of serialized GameCommands starting at
    		/// _listOffset.
    		/// </summary>
    		private void pollCompleteHandler(OnlineRequest request,object data)
    		{
                if (request.Success)
                {
                    var content = data as fsData;

                    // A reply that is not a list is logged and leaves _listOffset unchanged, so
                    // the next poll asks for the same offset again.
                    if (content == null || !content.IsList)
                    {
                        Debug.LogError("PollResponseData doesn't contain any data!");
                        return;
                    }

                    // The same lock as ProcessCommands, so the queues are never read and filled at
                    // the same time.
                    lock (_qccs)
                    {
                        List<fsData> commands = content.AsList;

                        int total = commands.Count;
                        
                        for (int i = 0; i < total; ++i)
                        {
                            GameCommand command = null;

                            fsSerializer serializer = new fsSerializer();
                            serializer.TryDeserialize(commands[i], ref command);

                            // Prevents command to be processed more than once
                            if (_processedCommandIds.Contains(command.Id))
                            {
                                continue;
                            }
                                
                            _processedCommandIds.Add(command.Id);

                            if (ConsoleLogLevel == 1)
                            {
                                command.LogDebug("received", _giuid);
                            }

                            // Server commands wait in their own queue until a batch is closed;
                            // player commands go straight to delivery.
                            if (command.Sender == ActorType.Server)
                            {
                                _serverCommands.Enqueue(command);
                            }
                            else
                            {
                                _receivedQueuedCommands.Enqueue(command);
                            }
                        }

                        // Advances once per successful reply, not once per command. For example,
                        // offset 4 with three commands in the reply becomes 5.
                        _listOffset++;
                    }
                }
                else
                {
                    var error = data as NodeOnlineServiceError;

                    if (error == null)
                    {
                        Debug.LogError("[NetworkGateway] Poll request error: Unknown cause");
                    }
                    else
                    {
                        Debug.LogError("[NetworkGateway] Poll request error caused by: " + error.message);
                    }
                }
    		}
			
			/// <summary>
			/// Runs every 0.1 s. Under the lock it moves complete server batches into the delivery
			/// queue and snapshots it; it then delivers the snapshot outside the lock.
			/// </summary>
			private IEnumerator ProcessCommands()
			{
				while (_isAlive)
				{
				    // Variable for copying the commands from the poll service
				    // First in first out, this is important and can't be changed
                    Queue<GameCommand> queuedCommands;

                    lock(_qccs)
                    {
                        bool hasCompleteBatch = false;
						
                        // Example: a server queue of [A, B, Idle, C] moves A, B and Idle, while C
                        // waits until another NotifyIdleServerCommand arrives.
                        foreach(var command in _serverCommands)
						{
							if (command is NotifyIdleServerCommand)
							{
                                hasCompleteBatch = true;
							}
						}
                        
                        if (hasCompleteBatch)
                        {
                            while (_serverCommands.Count > 0)
                            {
                                var command = _serverCommands.Dequeue();
                                _receivedQueuedCommands.Enqueue(command);

                                if (command is NotifyIdleServerCommand)
                                {
                                    break;
                                }
                            }
                        }
                        
                        // FIFO. The first added is the first read.
                        queuedCommands = new Queue<GameCommand>(_receivedQueuedCommands);
                        // Clearing right after the snapshot keeps each command from being
                        // delivered twice.
                        _receivedQueuedCommands.Clear();
                    }

                    // Notify recieved information
                    while (queuedCommands.Count > 0)
                    {
                        GameCommand command = queuedCommands.Dequeue();
                        // Runs outside the lock, so poll replies can keep filling the queues while
                        // commands are delivered.
                        RecieveInfos(command);
                    }

                    // Wait a little for the rest of things
                    yield return new WaitForSeconds(0.1f);
				}

                // Reached once _isAlive goes false, for example after more than 90000 ms of lag,
                // and it shuts the gateway down.
                Terminate();
			}

            /// <summary>
            /// Requests per-participant timestamps at most once every three seconds of quiet, and
            /// never while a sync is pending.
            /// </summary>
            private IEnumerator Synchronize()
            {
                while (_isAlive)
                {
                    if (ShouldLoopBack)
                    {
                        // In loop-back mode it only sleeps and rechecks.
                        yield return new WaitForSeconds(1.0f);
                        continue;
                    }
                    
                    // Synchronization interval or in progress 
                    while (_syncService.IsBusy || DateTime.Now.Ticks < _nextSyncTimestamp)
                    {
                        // Waits in 0.25 s steps while a sync is pending or while a push, poll or
                        // sync happened within the last three seconds.
                        yield return new WaitForSeconds(0.25f);
                    }

                    _nextSyncTimestamp = DateTime.Now.Ticks + SYNC_INTERVAL;

                    _syncService.Request<SyncRequestData>("commands/v1/sync", HTTPMethods.Post,
                                                          new SyncRequestData(PlayerToken, _storageKey),
                                                          syncCompleteHandler);
                    
                    // Check every second if the sync needs to be done
                    yield return new WaitForSeconds(1.0f);
                }
            }

            private void syncCompleteHandler(OnlineRequest request, object data)
            {
                if (request.Success)
                {
                    // Listen until 2 players + 1 host are sync 

                    long timestamp = JsTime.GetTimestamp();

                    // FirstSyncTimestamp is held by the base class, with -1 meaning unset, so the
                    // first successful reply becomes the reference time.
                    if (FirstSyncTimestamp == -1)
                    {
                        FirstSyncTimestamp = timestamp;
                    }

                    // Example: a first sync at 1,000,000 ms and now 1,016,000 gives a gap of
                    // 16000, which is more than 15000, so latency is evaluated.
                    bool playerNotSyncAfter15Seconds = (timestamp - FirstSyncTimestamp) > 15000;

                    if (_playerActivity.Length == 3 || playerNotSyncAfter15Seconds)
                    {
                        DeterminePlayerLatency((fsData)data);
                    }
                    else
                    {
                        Debug.Log("Some players are not sync yet.");
                    }
                }
                else // error
                {
                    var error = data as NodeOnlineServiceError;
                    if (error == null)
                    {
                        Debug.LogError("[NetworkGateway] Sync request error: Unknown cause");
                    }
                    else
                    {
                        // The session has ended on the server, so a game-end command is queued and
                        // the hosted player is not marked disconnected.
                        if (error.code == NOSEC.SESSION_IS_OVER) {
                            ForceEndOfSession();
                            return ;
                        }
                        Debug.LogError("[NetworkGateway] Sync request error caused by: " + error.message);
                    }

                    var hostedPlayer = _session.DetermineHostedPlayer();

                    // Notify UI that the player is disconnected
                    if (hostedPlayer == ActorType.Player1 || hostedPlayer == ActorType.Player2)
                    {
                        // 7000 is not below the 7000 threshold, so this marks the hosted player
                        // inactive if it is currently active.
                        UpdatePlayerActivity(hostedPlayer, 7000);
                    }
                }
            }

            /// <summary>
            /// The data is a dictionary from participant id to timestamp string. Any participant
            /// not found falls back to FirstSyncTimestamp.
            /// </summary>
            private void DeterminePlayerLatency(fsData playerActivity)
            {
                var dict = playerActivity.AsDictionary;

                fsData tsA = null;
                fsData tsB = null;
                fsData tsServer = null;

                if (!String.IsNullOrEmpty(_session.PlayerIdA))
                {
                    dict.TryGetValue(_session.PlayerIdA, out tsA);
                }
                if (!String.IsNullOrEmpty(_session.PlayerIdB))
                {
                    dict.TryGetValue(_session.PlayerIdB, out tsB);
                }
                if (!String.IsNullOrEmpty(_session.RefereeId))
                {
                    dict.TryGetValue(_session.RefereeId, out tsServer);
                }

                // Conversion errors are possible ... 
                long playerA = tsA != null ? Convert.ToInt64(tsA.AsString) : FirstSyncTimestamp;
                // Convert.ToInt64 throws a FormatException on a non-numeric string, which would
                // escape this handler.
                long playerB = tsB != null ? Convert.ToInt64(tsB.AsString) : FirstSyncTimestamp;
                long server = tsServer != null ? Convert.ToInt64(tsServer.AsString) : FirstSyncTimestamp;

                long src1 = 0;
                long src2 = 0;
                long snkref = 0;

                // Each role measures the others against its own timestamp. Example for the
                // referee: server 100000 and A 92000 give src1 8000, which marks Player1 inactive
                // and logs a lag warning. Values not set for the current role stay 0, which counts
                // as good latency.
                if (_session.IsReferee)
                {
                    src1 = server - playerA;
                    src2 = server - playerB;
                }
                else if (_session.IsPlayerA)
                {
                    src2 = playerA - playerB;
                    snkref = playerA - server;
                }
                else if (_session.IsPlayerB)
                {
                    src1 = playerB - playerA;
                    snkref = playerB - server;
                }

                // For player A, src1 stays 0, so its own slot is marked good here, and likewise
                // src2 for player B.
                UpdatePlayerActivity(ActorType.Player1, src1);
                UpdatePlayerActivity(ActorType.Player2, src2);

                if (src1 > 7000)
                {
                    Debug.Log("Warning: Player A is lagging " + src1 + " ms behind.");
                    OnPlayerLagging();
                }

                if (src2 > 7000)
                {
                    Debug.Log("Warning: Player B is lagging " + src2 + " ms behind.");
                    OnPlayerLagging();
                }

                if (snkref > 7000)
                {
                    Debug.Log("Warning: The server is lagging " + snkref + " ms behind.");
                    OnServerLagging();
                }

                // Gateway stops after a lag of more than 90 seconds
                if (src1 > 90000
                    || src2 > 90000
                    || snkref > 90000)
                {
                    // Stops all loops; ProcessCommands then calls Terminate on its way out.
                    _isAlive = false;
                }
            }

            /// <summary>
            /// Builds a server-sent game end with a SessionIsOver error and adds it to the delivery
            /// queue. ProcessCommands delivers it on its next pass.
            /// </summary>
            private void ForceEndOfSession () {
                var gameEnd = new NotifyGameEndCommand();
                gameEnd.Sender = ActorType.Server;
                gameEnd.Receiver = ActorType.AllPlayers;
                gameEnd.GameResultInfos = new GameResultInfos();
                gameEnd.GameResultInfos.ErrorOccured = GameResultError.SessionIsOver;

                // Enqueued without taking _qccs, unlike the other writers of this queue.
                _receivedQueuedCommands.Enqueue(gameEnd);
            }

            /// <summary>
            /// Raises an event only when the good/bad state changes. Any player other than Player1
            /// maps to slot 1.
            /// </summary>
            private void UpdatePlayerActivity(ActorType player, long delay)
            {
                var isLatencyGood = delay < 7000;
                var eventId = player == ActorType.Player1 ? 0 : 1;

                // No change, don't need to be updated!
                if (isLatencyGood != _playerActivity[eventId])
                {
                    TriggerPlayerActivityChanged(player, isLatencyGood);
                }
            }

            private void TriggerPlayerActivityChanged(ActorType player, bool isPlayerActive)
            {
                var eventId = player == ActorType.Player1 ? 0 : 1;
                // Stored before the event fires, so handlers that call IsPlayerConnected see the
                // new state.
                _playerActivity[eventId] = isPlayerActive;

                var message = new PlayerNetworkActivityChangedArgs() {
                    Player = player
                };
                
                if (isPlayerActive)
                {
                    OnPlayerReconnected(message);
                }
                else
                {
                    OnPlayerDisconnected(message);
                }
            }

            /// <summary>
            /// Player1 and Player2 answer from the tracked activity; every other actor is left to
            /// the base class.
            /// </summary>
            public override bool IsPlayerConnected(ActorType player)
            {
                if (player != ActorType.Player1 && player != ActorType.Player2)
                {
                    return base.IsPlayerConnected(player);
                }

                var eventId = player == ActorType.Player1 ? 0 : 1;

                return _playerActivity[eventId];
            }
        }

        /**
         * Data sent along push requests
         */
        internal class PushRequestData
        {
            /// <summary>
            /// Body of a push: the caller's token, the session storage key, the command and its
            /// target ids.
            /// </summary>
            public PushRequestData(string playerToken, string storageKey, GameCommand commandData, string[] targetIds)
            {
                this.token = playerToken;
                this.storageKey = storageKey;
                this.commandData = commandData;
                this.targetIds = targetIds;
            }

            public string token
            {
                get;
                private set;
            }

            public string storageKey
            {
                get;
                private set;
            }

            public GameCommand commandData
            {
                get;
                private set;
            }

            public string[] targetIds
            {
                get;
                private set;
            }
        }

        /**
         * Data sent along poll requests
         */
        internal class PollRequestData
        {
            /// <summary>
            /// Body of a poll: listIndex picks the list, or -1 lets the server choose, and
            /// listOffset is the next command position to return.
            /// </summary>
            public PollRequestData(string playerToken, string storageKey, int listIndex, int listOffset)
            {
                this.token = playerToken;
                this.storageKey = storageKey;
                this.listIndex = listIndex;
                this.listOffset = listOffset;
            }

            public string token
            {
                get;
                private set;
            }

            public string storageKey
            {
                get;
                private set;
            }

            public int listIndex
            {
                get;
                private set;
            }

            public int listOffset
            {
                get;
                private set;
            }
        }

        /**
         * Data sent along sync requests
         */
        internal class SyncRequestData
        {
            /// <summary>
            /// Body of a sync; the reply maps participant ids to timestamps.
            /// </summary>
            public SyncRequestData(string playerToken, string storageKey)
            {
                this.token = playerToken;
                this.storageKey = storageKey;
            }

            public string token
            {
                get;
                private set;
            }

            public string storageKey
            {
                get;
                private set;
            }
        }
    }
