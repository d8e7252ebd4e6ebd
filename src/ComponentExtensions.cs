using UnityEngine;

/// <summary>
/// Helpers on Component.
/// </summary>
public static class ComponentExtensions
{
	/// <summary>
	/// GetComponent that logs an error naming the object when the component is missing; it then
	/// returns null.
	/// </summary>
	public static T GetSafeComponent<T>(this Component component) where T : Component
	{
		T result = component.GetComponent<T>();
		if (!result)
		{
			Debug.LogError(string.Format("{0} has no {1} component.", component.name, typeof(T).Name), component);
		}
		return result;
	}
}
