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
			private static Dictionary<string, long> values;
			private static string valuesPath;

			/// <summary>
			/// Read once from the file of the current persistentDataPath; every Set writes it back.
			/// </summary>
			private static Dictionary<string, long> Values {
				get {
					var path = Path.Combine(Application.persistentDataPath, "inventory.json");
					if (path != valuesPath) {
						valuesPath = path;
						values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, long>>(File.ReadAllText(path)) : new Dictionary<string, long>();
					}
					return values;
				}
			}

			public static long Get(string key) {
				long value;
				return Values.TryGetValue(key, out value) ? value : 0;
			}

			public static void Set(string key, long value) {
				Values[key] = value;
				File.WriteAllText(valuesPath, JsonConvert.SerializeObject(values));
			}

			public static void Add(string key, long amount) {
				Set(key, Get(key) + amount);
			}
		}
	}
}
