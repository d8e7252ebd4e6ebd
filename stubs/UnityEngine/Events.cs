// Stand-in for UnityEngine.Events (the engine's event type, absent here): UnityEvent, with listeners added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>Invoke calls the listeners added in code.</summary>
	[Serializable]
	public class UnityEvent
	{
		List<Action> m_Listeners;

		public void AddListener(Action call) => (m_Listeners ??= new List<Action>()).Add(call);

		public void Invoke()
		{
			if (m_Listeners != null)
				foreach (Action listener in m_Listeners.ToArray()) listener();
		}
	}
}
