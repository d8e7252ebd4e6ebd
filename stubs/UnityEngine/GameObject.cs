// Stand-in for UnityEngine (the engine, absent here): GameObject, a named holder of components in a Transform
// hierarchy, with activation, layer and tag; prefab assets are GameObjects made by CreateAsset.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;  // a prefab asset (or part of one): no messages, not found by FindObjectOfType
		internal int m_Scene;     // handle of the scene it belongs to (0 for assets)
		int m_Layer;
		string m_Tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components) AddComponent(type);
		}

		internal GameObject(string name, bool asset)
		{
			m_Name = name;
			m_IsAsset = asset;
			m_Scene = asset ? 0 : SceneManagement.SceneManager.ActiveHandle;
			Attach(new Transform());
			Lifecycle.Register(this);
		}

		/// <summary>A prefab asset: it and every object under it get no lifecycle messages.</summary>
		internal static GameObject CreateAsset(string name) => new GameObject(name, true);

		internal bool IsLive => !m_IsAsset && !m_Destroyed;

		public Transform transform => m_Transform;
		public int layer { get => m_Layer; set => m_Layer = value; }
		public string tag { get => m_Tag; set => m_Tag = value; }
		public bool CompareTag(string tag) => m_Tag == tag;
		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t is not null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = IsLive && activeInHierarchy;
			m_ActiveSelf = value;
			bool after = IsLive && activeInHierarchy;
			if (!before && after) Lifecycle.Activate(this);
			else if (before && !after) Lifecycle.Deactivate(this);
		}

		#region Components
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (componentType is null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type '" + componentType + "' on '" + m_Name + "'");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform)) UseRectTransform();
				return m_Transform;
			}
			// [RequireComponent] types come first, as Unity adds them.
			for (Type t = componentType; t is not null; t = t.BaseType)
				foreach (CustomAttributeData a in t.CustomAttributes)
					if (a.AttributeType == typeof(RequireComponent))
						foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
							if (arg.Value is Type required && !required.IsAbstract && GetComponent(required) is null)
								AddComponent(required);
			var component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			if (component is MonoBehaviour mb && IsLive && activeInHierarchy) Lifecycle.Wake(mb);
			return component;
		}

		internal void Attach(Component component)
		{
			component.m_GameObject = this;
			if (component is Transform t) m_Transform = t;
			m_Components.Add(component);
			if (component is MonoBehaviour mb && !m_IsAsset) Lifecycle.Register(mb);
		}

		/// <summary>UI objects: the Transform is swapped for a RectTransform that keeps its place and children.</summary>
		internal void UseRectTransform()
		{
			Transform old = m_Transform;
			if (old is RectTransform) return;
			var rt = new RectTransform { m_GameObject = this };
			rt.CopyLocal(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent is not null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			rt.m_Children.AddRange(old.m_Children);
			foreach (Transform child in rt.m_Children) child.m_Parent = rt;
			m_Components[m_Components.IndexOf(old)] = rt;
			m_Transform = rt;
			old.m_Destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T found) return found;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_Components) if (c is T found) list.Add(found);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			foreach (GameObject go in Tree(includeInactive))
			{
				T found = go.GetComponent<T>();
				if (found is not null) return found;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			foreach (GameObject go in Tree(includeInactive)) list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>This object and its descendants, depth first; without includeInactive only active ones.</summary>
		internal List<GameObject> Tree(bool includeInactive)
		{
			var list = new List<GameObject>();
			if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
			return list;
		}

		internal static void Collect(GameObject go, List<GameObject> list, bool includeInactive)
		{
			if (!includeInactive && !go.m_ActiveSelf) return;
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, list, includeInactive);
		}

		/// <summary>Puts the hierarchy in a scene (or among assets).</summary>
		internal void Adopt(int scene, bool asset)
		{
			foreach (GameObject go in Tree(true))
			{
				if (go.m_IsAsset && !asset)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour mb) Lifecycle.Register(mb);
				go.m_Scene = scene;
				go.m_IsAsset = asset;
			}
		}
		#endregion

		/// <summary>Calls the method of that name on every MonoBehaviour of this object and of its parents.</summary>
		public void SendMessageUpwards(string methodName)
		{
			int receivers = 0;
			for (Transform t = m_Transform; t is not null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!go.IsLive || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && Lifecycle.FindMessage(mb.GetType(), methodName, 0) is not null)
					{
						receivers++;
						Lifecycle.Send(mb, methodName);
					}
			}
			if (receivers == 0) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
