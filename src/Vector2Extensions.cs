using UnityEngine;

/// <summary>
/// Helpers on Vector2 world positions, measured against the main camera's view. With no main
/// camera every position counts as in view.
/// </summary>
public static class Vector2Extensions
{
	public static bool IsWithinCameraView(this Vector2 position)
	{
		Camera cam = Camera.main;
		if (!cam)
			return true;

		Vector3 viewport = cam.WorldToViewportPoint(position);
		return viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
	}

	public static bool IsAboveCameraBottomView(this Vector2 position)
	{
		Camera cam = Camera.main;
		if (!cam)
			return true;

		return cam.WorldToViewportPoint(position).y > 0f;
	}
}
