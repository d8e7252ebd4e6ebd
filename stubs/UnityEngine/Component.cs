// Stand-in for UnityEngine (the engine, absent here): Component, a part of a GameObject, and Behaviour, a
// component that can be enabled and disabled (a MonoBehaviour then gets OnEnable/OnDisable).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject is null ? null : m_GameObject.m_Transform;
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public void SendMessageUpwards(string methodName) => m_GameObject.SendMessageUpwards(methodName);
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => Lifecycle.SetEnabled(this, value); }
		public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.IsLive && m_GameObject.activeInHierarchy;
	}
}
