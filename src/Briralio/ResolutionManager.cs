using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Holds the fixed-aspect setting and keeps the gameplay camera letterboxed to it every frame, so
	/// window resizes and cameras from newly loaded scenes follow the setting. Created once by the
	/// game instance and kept across scene loads.
	/// </summary>
	public class ResolutionManager : PersistentSingleton<ResolutionManager>
	{
		public static Vector2 ASPECT_VECTOR = new Vector2(16f, 9f);

		/// <summary>
		/// Off until the ini turns it on.
		/// </summary>
		public static bool FixedAspectRatio { get; set; }

		private Camera lastCamera;
		private GameCamera gameCamera;

		private void LateUpdate()
		{
			Camera cam = GameCamera.m_Camera;
			if (!cam)
				return;

			if (cam != lastCamera)
			{
				lastCamera = cam;
				gameCamera = cam.GetComponent<GameCamera>();
			}
			// GameCamera ignores this in menu states.
			gameCamera.SetFixedAspect(ASPECT_VECTOR);
		}
	}
}
