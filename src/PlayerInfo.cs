using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace cymerel {
	public static class PlayerInfo {
		/// <summary>
		/// Named counters kept between runs in a file under persistentDataPath; an unset key reads 0.
		/// </summary>
		public static class Inventory {
			private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "inventory.json"); } }

			private static Dictionary<string, long> Read() {
				if (!File.Exists(FilePath)) return new Dictionary<string, long>();
				return JsonConvert.DeserializeObject<Dictionary<string, long>>(File.ReadAllText(FilePath));
			}

			public static long Get(string key) {
				long value;
				return Read().TryGetValue(key, out value) ? value : 0;
			}

			public static void Set(string key, long value) {
				var values = Read();
				values[key] = value;
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
			}

			public static void Add(string key, long amount) {
				Set(key, Get(key) + amount);
			}
		}
	}
}
