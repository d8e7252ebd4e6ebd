// Stand-in for UnityEngine (the engine, absent here): ScriptableObject, a data object outside any GameObject;
// CreateInstance sends Awake and OnEnable when the class declares them, as Unity does.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type is null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + type + " couldn't be created because it is not a concrete ScriptableObject type.");
				return null;
			}
			var instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Lifecycle.Send(instance, "Awake");
			Lifecycle.Send(instance, "OnEnable");
			return instance;
		}
	}
}
