// Stand-in for UnityEngine (the engine, absent here): Application (paths, fixed build strings, settings) and SystemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string s_PersistentDataPath;

		/// <summary>
		/// The folder for save data. The start and tests set it; by default a folder under the
		/// user's home. It is created when read.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (string.IsNullOrEmpty(s_PersistentDataPath))
				{
					string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (string.IsNullOrEmpty(root))
						root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
					s_PersistentDataPath = Path.Combine(root, productName);
				}
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			internal set { s_PersistentDataPath = value; }
		}

		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		public static bool isEditor => false;
		public static bool isPlaying => true;

		public static string productName => "Briralio";
		public static string version => "1.0";
		public static string unityVersion => "2019.4.0f1";

		public static SystemLanguage systemLanguage => SystemLanguage.English;

		/// <summary>Kept, not enforced: the start decides the frame rate.</summary>
		public static int targetFrameRate { get; set; } = -1;
	}

	public enum SystemLanguage
	{
		Afrikaans,
		Arabic,
		Basque,
		Belarusian,
		Bulgarian,
		Catalan,
		Chinese,
		Czech,
		Danish,
		Dutch,
		English,
		Estonian,
		Faroese,
		Finnish,
		French,
		German,
		Greek,
		Hebrew,
		Hungarian,
		Icelandic,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Latvian,
		Lithuanian,
		Norwegian,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		SerboCroatian,
		Slovak,
		Slovenian,
		Spanish,
		Swedish,
		Thai,
		Turkish,
		Ukrainian,
		Vietnamese,
		ChineseSimplified,
		ChineseTraditional,
		Unknown,
	}
}
