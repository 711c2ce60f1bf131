/*
 * Reads config.json from the streaming assets folder on first use and keeps the parsed object for
 * later lookups. GetBool reads a missing key as false. The list and string accessors convert
 * whatever value is stored under their key.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace cymerel {
	/// <summary>
	/// The game's settings, read from config.json in the streaming assets.
	/// </summary>
	public static class Config {
		private static JObject values;

		private static JObject Values {
			get { return values ?? (values = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config.json")))); }
		}

		public static List<string> testDevices { get { return Values["test_devices"].ToObject<List<string>>(); } }

		public static bool GetBool(string key) {
			var value = Values[key];
			return value != null && (bool) value;
		}

		public static string GetVideoRewardID() {
			return (string) Values["video_reward_id"];
		}
	}
}
