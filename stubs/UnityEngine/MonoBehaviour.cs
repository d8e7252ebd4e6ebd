// Stand-in for UnityEngine (the engine, absent here): MonoBehaviour, the base of scripts; its messages (Awake,
// Start, Update...) are found by reflection and sent by the player loop (Lifecycle, EngineLoop).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;        // Awake was sent
		internal bool m_OnEnableSent;  // OnEnable was sent and OnDisable not since: the script is running
		internal bool m_Started;       // Start was sent

		public Coroutine StartCoroutine(IEnumerator routine) => Lifecycle.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => Lifecycle.StopCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => Lifecycle.StopCoroutine(this, routine);
		public void StopAllCoroutines() => Lifecycle.StopAllCoroutines(this);

		/// <summary>Cancels pending Invoke calls; nothing here schedules any, so there is none to cancel.</summary>
		public void CancelInvoke() { }
	}
}
