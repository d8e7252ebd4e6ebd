using UnityEngine;

/// <summary>
/// Helpers on Transform.
/// </summary>
public static class TransformExtensions
{
	/// <summary>
	/// Sorting order from height on screen, on the same scale as SortingOrder: y = 2.5 gives -2500,
	/// so objects further down draw in front.
	/// </summary>
	public static int CalculateSortingOrder(this Transform transform)
	{
		return Mathf.RoundToInt(transform.position.y * -1000f);
	}
}
