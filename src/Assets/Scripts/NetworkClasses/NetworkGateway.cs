/*
 * Abstract two-way channel for game commands that concrete gateways extend. The base Send
 * announces an outgoing command in two ways: first through the CommandSent event, stamped with the
 * current time, then through the OnCommandSent action, which carries the command itself.
 * RecieveInfos is the inbound path and forwards each command to OnRecieveInfos subscribers. When
 * the command is a NotifyIdleServerCommand, it raises CommandTreated first. Connection and lag
 * events can only be raised by subclasses, through the protected On* helpers.
 */
using System;
namespace Assets.Scripts.NetworkClasses
{
    public abstract class NetworkGateway
    {
        public delegate void NetworkHandler(GameCommand command);

        public bool ShouldLoopBack = false;

        /// <summary>
        /// Id assigned by SetGIuid. NetworkGatewayManager sets it before Init for every non-default
        /// gateway, while the default gateway keeps 0.
        /// </summary>
        protected int _giuid;

        public Action<GameCommand> OnCommandSent;

        public event NetworkHandler OnRecieveInfos;
        public event EventHandler<PlayerNetworkActivityChangedArgs> PlayerDisconnected;
		public event EventHandler<PlayerNetworkActivityChangedArgs> PlayerReconnected;
		public event EventHandler<EventArgs> PlayerLagging;
		public event EventHandler<EventArgs> ServerLagging;
        public event EventHandler<GameCommandSentArgs> CommandSent;
        public event EventHandler<GameCommandSentArgs> CommandTreated;
        
        protected long FirstSyncTimestamp = -1;

        protected NetworkGateway()
        {
        }

        public void RecieveInfos(GameCommand command)
        {
            // An idle-server notice counts as a handled command, so CommandTreated fires with the
            // local receive time before subscribers see the command.
            if (command is NotifyIdleServerCommand)
            {
                OnCommandTreated(new GameCommandSentArgs() { ReferenceTime = DateTime.Now });
            }

            if (OnRecieveInfos != null)
                OnRecieveInfos(command);
        }

        protected void OnPlayerDisconnected(PlayerNetworkActivityChangedArgs args)
        {
			// Copying the delegate first means a handler removed between the check and the call
			// cannot leave a null to invoke. The other raise helpers follow the same pattern.
			var handler = PlayerDisconnected;
			if (handler != null) handler(this, args);
		}

		protected void OnPlayerReconnected(PlayerNetworkActivityChangedArgs args)
		{
			var handler = PlayerReconnected;
			if (handler != null) handler(this, args);
		}

		protected void OnPlayerLagging()
		{
			var handler = PlayerLagging;
			if (handler != null) handler(this, new EventArgs());
		}

		protected void OnServerLagging()
		{
			var handler = ServerLagging;
			if (handler != null) handler(this, new EventArgs());
		}

        protected void OnCommandTreated(GameCommandSentArgs args)
        {
            var handler = CommandTreated;
            if (null != handler) handler(this, args);
        }

		public virtual void SetGIuid(int value)
		{
			_giuid = value;	
		}
		
		public virtual void Init() { }
		public virtual void Terminate() { }

		/// <summary>
		/// The base treats every player as connected; subclasses with real connection tracking
		/// override this.
		/// </summary>
		public virtual bool IsPlayerConnected(ActorType player)
		{
			return true;
		}

        public virtual void Send(GameCommand command)
        {
            TriggerCommandSentEvent(new GameCommandSentArgs() { ReferenceTime = DateTime.Now });
            TriggerCommandSentAction(command);
        }

        protected void TriggerCommandSentEvent(GameCommandSentArgs args)
        {
            var handler = CommandSent;
            if (null != handler) handler(this, args);
        }

        protected void TriggerCommandSentAction(GameCommand args)
        {
            if (OnCommandSent != null)
                OnCommandSent(args);
        }
    }
}
