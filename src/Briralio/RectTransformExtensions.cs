using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Size helpers for RectTransforms, whatever their anchors.
	/// </summary>
	public static class RectTransformExtensions
	{
		public static Vector2 GetSize(RectTransform rectTransform)
		{
			return rectTransform.rect.size;
		}

		/// <summary>
		/// Resizes around the pivot, keeping the current anchors.
		/// </summary>
		public static void SetSize(RectTransform rectTransform, Vector2 size)
		{
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
		}
	}
}
