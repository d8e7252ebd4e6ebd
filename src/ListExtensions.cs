using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on lists and arrays.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// A uniformly random element; the list must not be empty.
	/// </summary>
	public static T SelectRandomElement<T>(this IList<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Removes and returns the last element; the list must not be empty.
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		T last = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return last;
	}
}
