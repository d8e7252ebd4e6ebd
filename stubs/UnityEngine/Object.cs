// Stand-in for UnityEngine (the engine, absent here): Object, the base of every engine object, with Unity's
// fake null, Instantiate (a deep clone whose inner references point at the clone), deferred Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextID;
		internal int m_InstanceID = ++s_NextID;
		internal bool m_Destroyed;      // destruction took effect: the object now reads as null
		internal bool m_DestroyPending; // Destroy was called; it takes effect at the end of the frame
		internal string m_Name = "";

		/// <summary>A component's name is its GameObject's.</summary>
		public string name
		{
			get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
			set
			{
				if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public override int GetHashCode() => m_InstanceID;
		public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
		public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

		internal static bool IsNull(Object o) => o is null || o.m_Destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object exists) => !IsNull(exists);

		#region Instantiate
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, false, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, false, default);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
			=> (T)Clone(original, parent, worldPositionStays, false, default);
		/// <summary>
		/// The rotation argument is ignored in this stub, while Unity gives the clone that
		/// rotation.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> (T)Clone(original, null, false, true, position);

		static Object Clone(Object original, Transform parent, bool worldPositionStays, bool atPosition, Vector3 position)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
			if (source is null) return CloneLoose(original);

			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, map);
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform))
				{
					if (from is Behaviour b) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
					CopyFields(from, pair.Value, map, 0);
				}
			root.m_Name = source.m_Name + "(Clone)";

			Transform t = root.m_Transform, st = source.m_Transform;
			if (IsNull(parent)) parent = null;
			if (parent is not null)
			{
				t.Link(parent);
				root.Adopt(parent.m_GameObject.m_Scene, parent.m_GameObject.m_IsAsset);
			}
			if (atPosition) t.position = position;
			else if (parent is null) t.position = st.position;
			else if (worldPositionStays)
			{
				// With worldPositionStays, this stub carries over only the world position and an
				// approximate world scale, while Unity also keeps the world rotation.
				t.position = st.position;
				t.m_LocalScale = Transform.Div(st.lossyScale, parent.lossyScale);
			}
			if (root.IsLive && root.activeInHierarchy) Lifecycle.Activate(root);
			return map[original];
		}

		/// <summary>A copy of the hierarchy's objects and components, fields not yet copied; no messages are sent.</summary>
		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.m_Name, false);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			if (source.m_Transform is RectTransform) copy.UseRectTransform();
			copy.m_Transform.CopyLocal(source.m_Transform);
			foreach (Component c in source.m_Components)
			{
				if (c is Transform) { map[c] = copy.m_Transform; continue; }
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.m_Transform.m_Children)
				CloneTree(child.m_GameObject, map).m_Transform.Link(copy.m_Transform);
			return copy;
		}

		/// <summary>Instantiate of an object outside any GameObject (ScriptableObject, Material...).</summary>
		static Object CloneLoose(Object original)
		{
			// MemberwiseClone keeps every field of the original, including non-serialized ones,
			// which still point at the original's objects. Unity builds the copy through
			// serialization instead, so fields it does not serialize start at their defaults.
			var copy = (Object)original.MemberwiseClone();
			CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
			copy.m_InstanceID = ++s_NextID;
			copy.m_DestroyPending = false;
			copy.m_Name = original.m_Name + "(Clone)";
			if (copy is ScriptableObject)
			{
				Lifecycle.Send(copy, "Awake");
				Lifecycle.Send(copy, "OnEnable");
			}
			return copy;
		}

		// The stand-in's own bases, whose state is copied by hand.
		static bool IsCore(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
			|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject);

		// Engine types keep all their state; project types only what Unity serializes.
		static bool IsEngineType(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal) || ns == "InControl" || ns == "CUDLR";
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			if (IsEngineType(t)) return true;
			return !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); !IsCore(t); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || IsSerialized(f))
						f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
			}
		}

		/// <summary>A field value for the clone: references into the cloned hierarchy are remapped, collections and
		/// serializable values copied, other objects shared.</summary>
		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value is null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || depth > 8) return value;
			if (value is Array array)
			{
				if (array.Rank != 1) return array.Clone();
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CloneValue(item, map, depth + 1));
				return list;
			}
			if (value is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) copy[e.Key] = CloneValue(e.Value, map, depth + 1);
				return copy;
			}
			if ((t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) || !IsSerializableType(t)) return value;
			if (t.IsValueType)
			{
				// value is a boxed copy already; only its reference fields need remapping.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(value, CloneValue(f.GetValue(value), map, depth + 1));
				return value;
			}
			object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}
		#endregion

		#region Destroy and find
		/// <summary>Destroys the object at the end of the frame (a GameObject with its hierarchy).</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go && go.m_IsAsset || obj is Component c && c.m_GameObject is not null && c.m_GameObject.m_IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			Lifecycle.QueueDestroy(obj);
		}

		/// <summary>Moves a root GameObject (or a component's root GameObject) out of the scenes that loading replaces.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (IsNull(go) || go.m_IsAsset) return;
			if (go.m_Transform.m_Parent is not null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.Adopt(SceneManagement.SceneManager.DontDestroyOnLoadHandle, false);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			List<Object> found = Lifecycle.FindObjects(typeof(T), true);
			return found.Count > 0 ? (T)found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = Lifecycle.FindObjects(typeof(T), false);
			var result = new T[found.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
			return result;
		}
		#endregion
	}
}
