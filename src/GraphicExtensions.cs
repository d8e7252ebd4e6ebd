using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers on UI Graphics (Image, Text, ...).
/// </summary>
public static class GraphicExtensions
{
	/// <summary>
	/// Changes only the alpha of the graphic's colour.
	/// </summary>
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}
}
