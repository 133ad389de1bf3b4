/*
 * Wraps one shared FullSerializer instance to encode objects to JSON text and decode JSON text
 * into an existing object. It is configured to leave type metadata and cycle references out of the
 * output. Decode logs a failure instead of throwing it.
 */
namespace Assets.Scripts.NetworkClasses {
	using FullSerializer;
	using UnityEngine;
	public static class JsonUtils {
		private static readonly fsSerializer Serializer;
		
		static JsonUtils () {
			Serializer = new fsSerializer();
			Serializer.SpecifyOutputType = false;
			Serializer.UseCycleOptimization = false;
		}
		
		public static string Encode<T>(T data) {
			fsData serializedData;
			Serializer.TrySerialize<T>(data, out serializedData);
			return serializedData.ToString ();
		}
		
		public static void Decode<T>(string jsonData, ref T instance) {
			fsData data = fsJsonParser.Parse(jsonData);
			// Fills the caller's instance by ref, so a failed decode can leave it partly updated.
			fsResult result = Serializer.TryDeserialize<T>(data, ref instance);
			if (result.Failed) {
				Debug.LogError("Deserialization failure: " + result.FormattedMessages);
			}
		}
	}
}
