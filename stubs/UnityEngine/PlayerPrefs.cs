// Stand-in for the engine's player preferences: integer values read from the file PlayerPrefs.txt
// (lines "key=value") in Application.persistentDataPath; 0 when the key is missing.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		internal static void Reset() => values = null;

		public static int GetInt(string key) => GetInt(key, 0);

		public static int GetInt(string key, int defaultValue)
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int eq = line.IndexOf('=');
						if (eq > 0)
							values[line.Substring(0, eq)] = line.Substring(eq + 1);
					}
			}
			return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		}
	}
}
