using System;

namespace Assets.Scripts.NetworkClasses
{
	public static class UbiservicesTicketRefresher
	{
		private const double CHECK_INTERVAL = 60000.0;

		private static readonly TimeSpan REFRESH_MARGIN = TimeSpan.FromMinutes(10);

		private static Timer _timer;

		private static bool _refreshing;

		public static void Enable()
		{
			if (_timer != null)
			{
				return;
			}
			_timer = TimerFactory.Spawn(CHECK_INTERVAL);
			_timer.Elapsed += tickHandler;
			_timer.Start();
		}

		private static void tickHandler(object source, ElapsedEventArgs e)
		{
			VallaraSession session = VallaraSession.MainInstance;
			if (_refreshing || session == null || string.IsNullOrEmpty(session.VallaraTicket))
			{
				return;
			}
			if (session.Expiration - DateTime.Now > REFRESH_MARGIN)
			{
				return;
			}
			UbiservicesRestClient ubiservices = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.VALLARA) as UbiservicesRestClient;
			if (ubiservices == null)
			{
				return;
			}
			_refreshing = true;
			ubiservices.RefreshTicketCompleted += refreshTicketCompletedHandler;
			ubiservices.RefreshTicket();
		}

		private static void refreshTicketCompletedHandler(object sender, NodeProfileEventArgs e)
		{
			UbiservicesRestClient ubiservices = sender as UbiservicesRestClient;
			if (ubiservices != null)
			{
				ubiservices.RefreshTicketCompleted -= refreshTicketCompletedHandler;
			}
			_refreshing = false;
		}
	}
}
