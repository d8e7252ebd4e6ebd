// Stand-in for UnityEngine (the engine, absent here): PlayerPrefs, a string dictionary kept as a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string kFileName = "PlayerPrefs.json";

		static Dictionary<string, string> s_Values;
		static string s_LoadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, kFileName);

		/// <summary>The values of the current data folder, read again when the folder changes.</summary>
		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_LoadedFrom = path;
					s_Values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);

		/// <summary>The stored string, or "" when the key is not set.</summary>
		public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
