using System;
using System.Collections.Generic;
using System.Globalization;
using FullSerializer;

namespace Assets.Scripts.NetworkClasses
{
	public class SeasonService : NodeOnlineService
	{
		public event EventHandler<EventArgs> GetCurrentSeasonInfosCompleted;

		public SeasonService() : base()
		{
		}

		public void GetCurrentSeasonInfos()
		{
			OnlineRequest cr = createNewRequest<NoRequestData>("seasons/v1/get", BestHTTP.HTTPMethods.Post, OnlineService.NO_DATA, new OnlineCallback(GetCurrentSeasonInfosCompleteHandler));
			Request(cr);
		}

		private void GetCurrentSeasonInfosCompleteHandler(OnlineRequest request, object data)
		{
			if (!request.Success)
			{
				UnityEngine.Debug.LogWarning("Unable to retrieve the current season infos.");
				Invoke(GetCurrentSeasonInfosCompleted, new EventArgs());
				return;
			}

			SeasonInfos infos = new SeasonInfos();
			fsData fsInfos = data as fsData;
			if (fsInfos != null && fsInfos.IsDictionary)
			{
				Dictionary<string, fsData> dictionary = fsInfos.AsDictionary;
				fsData value;
				if (dictionary.TryGetValue("value", out value) && value.IsInt64)
				{
					infos.value = (int)value.AsInt64;
				}
				fsData endDate;
				if (dictionary.TryGetValue("endDate", out endDate) && endDate.IsString)
				{
					infos.endDate = DateTime.Parse(endDate.AsString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
				}
			}

			Invoke(GetCurrentSeasonInfosCompleted, infos);
		}

		private void Invoke(EventHandler<EventArgs> handler, EventArgs args)
		{
			if (handler != null) handler(this, args);
		}
	}
}
