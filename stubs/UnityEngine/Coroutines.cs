// Stand-in for UnityEngine (the engine, absent here): what a coroutine may yield (the waits, a Coroutine, an
// AsyncOperation, a CustomYieldInstruction); Lifecycle resumes coroutines according to them.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>Waits the given seconds of scaled game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A wait that goes on while keepWaiting is true; checked once a frame after Update.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	/// <summary>Waits the given seconds of unscaled time; may be yielded again once finished.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntil;
				if (!wait) m_WaitUntil = -1f;
				return wait;
			}
		}

		public override void Reset() { m_WaitUntil = -1f; }
	}

	/// <summary>A running coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal object m_Current;     // what it last yielded
		internal int m_Frame;          // frame in which it yielded that
		internal double m_Until;       // WaitForSeconds: game time at which it resumes
		internal Coroutine m_Child;    // the coroutine it waits for
		internal Coroutine m_Waiter;   // the coroutine waiting for it, resumed as soon as it finishes
		internal bool m_Nested;        // started for a yielded IEnumerator: part of its waiter, stopped with it
		internal bool m_Running, m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}

	/// <summary>An operation that completes on a later frame (scene loading).</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone => m_Done;

		internal void Complete() => m_Done = true;
	}
}
