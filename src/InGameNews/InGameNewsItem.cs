/*
 * Plain data holder for one news entry as filled by the network handler from the server's JSON,
 * with its link and its country and paid flags kept in nested value structs.
 */
namespace Assets.Scripts.IngameNews
{
	public class InGameNewsItem
	{
		public struct Links
		{
			public string type;
			public string param;
			public string action;
		}

		public struct NewsObjects
		{
			public string country;
			public bool ispaid;
		}

		public int priority;
		public string title = string.Empty;
		public string message = string.Empty;
		public string mediaURL = string.Empty;
		public string mediaType = string.Empty;
		public string displayTime = string.Empty;
		public string type = string.Empty;
		public string placement = string.Empty;

		public Links links = new Links();

		public NewsObjects obj = new NewsObjects();
	}
}
