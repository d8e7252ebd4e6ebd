// Stand-in for UnityEngine (the engine, absent here): Component, a part of a GameObject, and Behaviour, a
// component that can be enabled and disabled (a MonoBehaviour then gets OnEnable/OnDisable).

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject is null ? null : m_GameObject.m_Transform;
		public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => Lifecycle.SetEnabled(this, value); }
		public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.IsLive && m_GameObject.activeInHierarchy;
	}
}
