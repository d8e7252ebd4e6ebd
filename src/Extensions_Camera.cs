/*
 * Fits a camera to a target aspect ratio by shrinking and centering its viewport rect, with one
 * shared background camera clearing the bars to black. It also gives the world positions of a
 * camera's left and right edges at mid-height.
 */
using Briralio;
using UnityEngine;

public static class Extensions_Camera
{
	private static GameObject bgCamGO;
	private static Camera backgroundCam;

	public static void SetFixedAspect(this Camera _camera, Vector2 targetAspect) {
		// With fixed aspect off, the viewport is full and any existing background camera is turned
		// off.
		if (!ResolutionManager.FixedAspectRatio) {
			_camera.rect = new Rect(0f, 0f, 1f, 1f);
			if (backgroundCam) {
				backgroundCam.enabled = false;
			}
			return;
		}

		float screenAspect = (float) Screen.width / (float) Screen.height;
		float targetAspectValue = targetAspect.x / targetAspect.y;

		if (Mathf.Approximately(screenAspect, targetAspectValue))
		{
			_camera.rect = new Rect(0f, 0f, 1f, 1f);
		}
		else if (screenAspect > targetAspectValue)
		{
			// Wider screen: 16:9 against 4:3 gives a width of 0.75 and an offset of 0.125 on each
			// side.
			float newWidth = targetAspectValue / screenAspect;
			float xOffset = (1f - newWidth) / 2f;
			_camera.rect = new Rect(xOffset, 0f, newWidth, 1f);
		}
		else
		{
			float newHeight = screenAspect / targetAspectValue;
			float yOffset = (1f - newHeight) / 2f;
			_camera.rect = new Rect(0f, yOffset, 1f, newHeight);
		}

		// Created once and kept across scene loads; the lowest depth makes it render first, and a
		// culling mask of 0 means it only clears to black.
		if (!bgCamGO) {
			bgCamGO = new GameObject("BG Camera");
			backgroundCam = bgCamGO.AddComponent<Camera>();
			backgroundCam.depth = -int.MaxValue;
			backgroundCam.clearFlags = CameraClearFlags.SolidColor;
			backgroundCam.backgroundColor = Color.black;
			backgroundCam.cullingMask = 0;
			backgroundCam.allowHDR = false;
			backgroundCam.allowMSAA = false;
			backgroundCam.useOcclusionCulling = false;
			Object.DontDestroyOnLoad(bgCamGO);
		}

		backgroundCam.enabled = true;
	}
	
	public static Vector2 GetCameraLeftBoundPos(this Camera camera)
	{
		return camera.ViewportToWorldPoint(new Vector3(0, 0.5f));
	}
	
	public static Vector2 GetCameraRightBoundPos(this Camera camera)
	{
		return camera.ViewportToWorldPoint(new Vector3(1, 0.5f));
	}
}
