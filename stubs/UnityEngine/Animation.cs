// Stand-in for UnityEngine (the engine, absent here): Animator and RuntimeAnimatorController; no animation runs, the parameters set are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animation controller asset.</summary>
	public class RuntimeAnimatorController : Object
	{
	}

	/// <summary>Keeps its parameters by name hash; no state plays.</summary>
	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		Dictionary<int, object> m_Parameters;

		public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }

		Dictionary<int, object> Parameters => m_Parameters ??= new Dictionary<int, object>();

		/// <summary>A stable hash of the name (FNV-1a over its UTF-16 units).</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name)
				{
					hash ^= c;
					hash *= 16777619;
				}
				return (int)hash;
			}
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => Parameters[id] = true;
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => Parameters[id] = false;

		public void SetBool(string name, bool value) => Parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => Parameters[id] = value;
		public void SetInteger(int id, int value) => Parameters[id] = value;
		public void SetFloat(int id, float value) => Parameters[id] = value;

		/// <summary>Moves the float towards value, reaching it in about dampTime seconds.</summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			int id = StringToHash(name);
			float current = Parameters.TryGetValue(id, out object old) && old is float f ? f : 0f;
			Parameters[id] = dampTime > 0f ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration) { }
	}
}
