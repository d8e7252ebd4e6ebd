// Stand-in for UnityEngine (the engine, absent here): Screen, Resolution, Cursor, QualitySettings, RenderSettings and the Space, TextAnchor and cursor enums; they keep the values set on them.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }

		public override string ToString() => width + " x " + height;
	}

	public enum CursorLockMode
	{
		None,
		Locked,
		Confined,
	}

	public enum CursorMode
	{
		Auto,
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
		/// <summary>No cursor is drawn here.</summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public enum Space
	{
		World,
	}

	public enum TextAnchor
	{
		UpperLeft,
		MiddleLeft = 3,
		MiddleCenter,
	}
}
