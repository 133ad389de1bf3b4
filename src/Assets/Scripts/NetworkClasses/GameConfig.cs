/*
 * Keeps a single shared GameConfig of feature flags, and a service that fills it from the server.
 * RetrieveGameConfig posts to "gamecfg/v1/get" without a body. The handler deserializes the
 * response into the instance that getCurrent returns, and raises RetrieveGameConfigCompleted on
 * success and on failure alike.
 */
namespace Assets.Scripts.NetworkClasses {
	using System;
	using FullSerializer;
 
	public class GameConfig {
		public bool showSpecialOfferPopups;
		public bool allowDynamicAIScaling;
		public bool disableDebugLogs;
		/// <summary>
		/// Only these two flags default to true; the others stay false until the server sets them.
		/// </summary>
		public bool enableInAppPurchases = true;
		public bool releaseScientist = true;
	
		private static GameConfig _currentGameConfig;
		public GameConfig () {
		}
		
		/// <summary>
		/// Created lazily on first use; later calls return the same object.
		/// </summary>
		public static GameConfig getCurrent () {
			if (_currentGameConfig == null) {
				_currentGameConfig = new GameConfig ();
			}
			return _currentGameConfig;
		}

	}
	
	public class GameConfigService : NodeOnlineService
	{
		public event EventHandler<EventArgs> RetrieveGameConfigCompleted;

		public GameConfigService() : base() {
		}

		public void RetrieveGameConfig() {
			OnlineRequest cr = createNewRequest<NoRequestData>("gamecfg/v1/get", BestHTTP.HTTPMethods.Post, OnlineService.NO_DATA, new OnlineCallback(RetrieveGameConfigCompleteHandler));
			Request(cr);
		}

		private void RetrieveGameConfigCompleteHandler(OnlineRequest request, object data) {
			if (!request.Success) {
				UnityEngine.Debug.LogWarning("Unable to retrieve the game configuration.");
				// Listeners are notified even on failure, and the config then keeps its earlier
				// values.
				Invoke(RetrieveGameConfigCompleted, new EventArgs());
				return;
			}

			GameConfig currentGameConfig = GameConfig.getCurrent ();
 
			FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
			// Deserializes by ref into the shared instance, so existing references to it see the
			// new values.
			serializer.TryDeserialize<GameConfig>(data as FullSerializer.fsData, ref currentGameConfig);
			
			Invoke(RetrieveGameConfigCompleted, new EventArgs());
		}
 
		private void Invoke(EventHandler<EventArgs> handler, EventArgs args) {
			if (handler != null) handler(this, args);
		}
	}
}
