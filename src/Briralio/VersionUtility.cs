using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Version strings read once from the engine by Init, so they can be used from any thread later.
	/// </summary>
	public static class VersionUtility
	{
		/// <summary>
		/// Application.version as set in the build, e.g. "1.2.3".
		/// </summary>
		public static string GetFullVersionString { get; private set; } = string.Empty;

		/// <summary>
		/// Major and minor parts only, e.g. "1.2" for "1.2.3".
		/// </summary>
		public static string GetVersionString { get; private set; } = string.Empty;

		/// <summary>
		/// "D" in the editor and debug builds, empty in release builds.
		/// </summary>
		public static string GetBuildMode { get; private set; } = string.Empty;

		public static void Init()
		{
			GetFullVersionString = Application.version;
			string[] parts = GetFullVersionString.Split('.');
			GetVersionString = parts.Length > 2 ? parts[0] + "." + parts[1] : GetFullVersionString;
			GetBuildMode = (Application.isEditor || Debug.isDebugBuild) ? "D" : string.Empty;
		}
	}
}
