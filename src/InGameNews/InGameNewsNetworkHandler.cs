/*
 * Fetches the news list from the server and turns it into an array of InGameNewsItem for other
 * code to read. FetchInGameNews stores the caller's callback, builds the request address from
 * config or the chosen environment and the request headers from the current language, then starts
 * a coroutine. The coroutine waits for the response, fills newsItems on success or logs the error,
 * then invokes the stored callback either way.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Localization;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.IngameNews
{
	/// <summary>
	/// Network part of the In-game news system which fetches in-game news
	/// </summary>
	public class InGameNewsNetworkHandler : MonoBehaviour
	{
		private const string tag = "[InGameNews]";
		public UnityAction InGameNewsLoadCompleted;
		public InGameNewsItem[] newsItems;

		/// <summary>
		/// In game news environment(production , development...)
		/// </summary>
		public InGameNewsEnv ingameNewsEnv;

		/// <summary>
		/// Keeps this object alive across scene loads so the running coroutine and the fetched
		/// newsItems are not lost when the scene changes.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Falls back to en-US when the config turns news localization off or when the current
		/// language has no case below.
		/// </summary>
		private string GetIngameNewsLocale()
		{
			string locale = "en-US";

			if (!Config.getCurrent().useLocalizationForNews)
			{
				return locale;
			}

			switch (Strings.CurrentLanguage)
			{
				case Language.EnglishMaster: locale = "en-US"; break;
				case Language.Czech: locale = "cs-CZ"; break;
				case Language.Danish: locale = "da-DK"; break;
				case Language.Dutch: locale = "nl-NL"; break;
				case Language.Finnish: locale = "fi-FI"; break;
				case Language.French: locale = "fr-FR"; break;
				case Language.German: locale = "de-DE"; break;
				case Language.Italian: locale = "it-IT"; break;
				case Language.Japanese: locale = "ja-JP"; break;
				case Language.Korean: locale = "ko-KR"; break;
				case Language.Norwegian: locale = "nb-NO"; break;
				case Language.Polish: locale = "pl-PL"; break;
				case Language.Russian: locale = "ru-RU"; break;
				case Language.Spanish: locale = "es-ES"; break;
				case Language.Swedish: locale = "sv-SE"; break;
			}

			return locale;
		}

		/// <summary>
		/// Get the data to be used as form for the in game News item
		/// </summary>
		/// <returns>Dictionary of form data</returns>
		Dictionary<string, string> GetInGameNewsFormData(string locale)
		{
			// Although named form data, these entries reach the WWW constructor in its headers
			// parameter, so they are sent as HTTP request headers.
			var formData = new Dictionary<string, string>();

			formData.Add("Vallara-AppId", "YOUR_APP_ID");
			formData.Add("Vallara-localeCode", locale);
			return formData;
		}

		string GetInGameNewsURL()
		{
			string url = GetInGameNewsBaseURL(ingameNewsEnv);
			url += "?spaceId=YOUR_SPACE_ID";
			return url;
		}

		string GetInGameNewsBaseURL(InGameNewsEnv env)
		{
			string url = string.Empty;

			Config config = Config.getCurrent();
			// A configured CDN address overrides the environment; the path is appended with no
			// separator, so the address must end with a slash to form a valid URL.
			if (config != null && !string.IsNullOrEmpty(config.cdnAddress))
			{
				return config.cdnAddress + "v1/spaces/news";
			}

			// An environment value with no case leaves the URL empty.
			switch (env)
			{
				case InGameNewsEnv.INGAMENEWSENV_DEV:
					url = "https://uat-public-news.example/v1/spaces/news";
					break;
				case InGameNewsEnv.INGAMENEWSENV_PROD:
					url = "https://public-news.example/v1/spaces/news";
					break;
			}

			return url;
		}

		public void FetchInGameNews(UnityAction onComplete)
		{
			// A later call replaces the stored callback, so only the most recent caller is
			// notified.
			InGameNewsLoadCompleted = onComplete;
			StartCoroutine(AwaitFetchInGameNews(GetInGameNewsURL(), GetInGameNewsFormData(GetIngameNewsLocale())));
		}

		/// <summary>
		/// Coroutine to obtain all the news items from the  server
		/// </summary>
		/// <param name="URL">URL formatted for the request</param>
		/// <param name="formData">Formdata for the web request</param>
		/// <returns>IEnumerator waiting for server response</returns>
		IEnumerator AwaitFetchInGameNews(string URL, Dictionary<string, string> formData)
		{
			// With null post data this is a GET request.
			WWW www = new WWW(URL, null, formData);
			yield return www;

			// error is null if news fetch is successful
			if (www.error == null)
			{
				Logger.Log(tag + "News fetched from server : " + www.text);

				var newsJSON = JSONNode.Parse(www.text);
				var news = newsJSON["news"];

				// newsItems is replaced only on success; after a failed fetch it keeps whatever it
				// held before.
				newsItems = new InGameNewsItem[news.Count];
				for (int i = 0; i < news.Count; i++)
				{
					newsItems[i] = new InGameNewsItem();
					newsItems[i].title = news[i]["title"];
					newsItems[i].message = news[i]["body"];
					newsItems[i].priority = int.Parse(news[i]["priority"]);
					newsItems[i].displayTime = news[i]["displayTime"];
					newsItems[i].type = news[i]["type"];
					newsItems[i].mediaURL = news[i]["mediaURL"];
					newsItems[i].mediaType = news[i]["mediaType"];
					newsItems[i].placement = news[i]["placement"];

					var links = news[i]["links"];

					for (int j = 0; j < links.Count; j++)
					{
						newsItems[i].links.type = links[j]["type"];
						newsItems[i].links.param = links[j]["param"];
						newsItems[i].links.action = links[j]["actionName"];
					}

					// The obj node is reparsed from its JSON text; isPaid counts as true only for
					// the exact string yes.
					var obj = JSONNode.Parse(news[i]["obj"].ToString());

					if (obj != null)
					{
						newsItems[i].obj.country = obj["country"];
						newsItems[i].obj.ispaid = (obj["isPaid"].Value == "yes");
					}
				}
				Logger.Log(tag + "###################################################");
			}
			else
			{
				Logger.Log(tag + "Fetch News failed with error : " + www.error.ToString());
				Logger.Log(tag + "Error Text : " + www.text);
			}

			www.Dispose();

			// Runs after both success and failure, so callers must check newsItems themselves.
			if (InGameNewsLoadCompleted != null)
			{
				InGameNewsLoadCompleted();
			}
		}
	}
}
