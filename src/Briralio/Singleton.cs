using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// One live component of type T. Reading instance (or calling Init) when none exists adopts the
	/// one in the loaded scenes or creates a GameObject named after the type, so managers that call
	/// each other while booting need no fixed start order. A second copy destroys itself in Awake.
	/// </summary>
	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		private static T m_Instance;

		public static T instance
		{
			get
			{
				if (!IsInited) { Init(); }
				return m_Instance;
			}
		}

		/// <summary>
		/// True from the start of the instance's Awake, so AwakeSetup already sees it, until its
		/// OnDestroy has run.
		/// </summary>
		public static bool IsInited { get { return m_Instance != null; } }

		public static void Init()
		{
			if (IsInited) { return; }

			// Adding the component runs its Awake at once, which registers it.
			T found = FindObjectOfType<T>();
			if (found) { found.Register(); }
			else { new GameObject(typeof(T).Name).AddComponent<T>(); }
		}

		private void Register()
		{
			m_Instance = (T)this;
			AwakeSetup();
		}

		private void Awake()
		{
			if (m_Instance == this) { return; }
			if (IsInited)
			{
				Destroy(gameObject);
				return;
			}
			Register();
		}

		private void OnDestroy()
		{
			// A destroyed duplicate leaves the live instance alone.
			if (m_Instance != this) { return; }
			Destroy();
			m_Instance = null;
		}

		private void OnEnable()
		{
			if (m_Instance == this) { Enable(); }
		}

		private void OnDisable()
		{
			if (m_Instance == this) { Disable(); }
		}

		protected virtual void AwakeSetup() { }
		protected virtual void Destroy() { }
		protected virtual void Enable() { }
		protected virtual void Disable() { }
	}
}
