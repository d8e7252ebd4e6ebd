// Stand-in for UnityEngine.Events (the engine's event type, absent here): UnityEvent, with listeners added in code and calls set in the data.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	/// <summary>
	/// Invoke calls the persistent calls (a target object and the name of one of its methods
	/// without parameters, as the inspector sets them), then the listeners added in code.
	/// </summary>
	[Serializable]
	public class UnityEvent
	{
		[Serializable]
		class PersistentCall
		{
			[SerializeField] Object target = null;
			[SerializeField] string methodName = null;

			public void Invoke()
			{
				if (target == null || string.IsNullOrEmpty(methodName)) return;
				for (Type t = target.GetType(); t != null; t = t.BaseType)
				{
					MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method == null) continue;
					method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
					return;
				}
			}
		}

		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		List<Action> m_Listeners;

		public void AddListener(Action call) => (m_Listeners ??= new List<Action>()).Add(call);
		public void RemoveListener(Action call) => m_Listeners?.Remove(call);

		public void Invoke()
		{
			if (m_PersistentCalls != null)
				foreach (PersistentCall call in m_PersistentCalls) call?.Invoke();
			if (m_Listeners != null)
				foreach (Action listener in m_Listeners.ToArray()) listener();
		}
	}
}
