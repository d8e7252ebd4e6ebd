// Stand-in for UnityEngine (the engine, absent here): the machinery behind the player loop: the registry of live
// objects, message dispatch by reflection, activation, coroutine scheduling and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Register(GameObject go) => s_GameObjects.Add(go);
		internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);

		#region Messages
		/// <summary>The most derived instance method of that name taking <paramref name="argc"/> arguments, public or not,
		/// declared on the type or a base type.</summary>
		internal static MethodInfo FindMessage(Type type, string name, int argc)
		{
			if (s_Messages.TryGetValue((type, name, argc), out MethodInfo found)) return found;
			for (Type t = type; t is not null && found is null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
					{
						found = m;
						break;
					}
			return s_Messages[(type, name, argc)] = found;
		}

		/// <summary>Sends a message if the object's class has it; an exception it throws is logged.</summary>
		internal static object Send(Object target, string message, params object[] args)
		{
			MethodInfo m = FindMessage(target.GetType(), message, args.Length);
			if (m is null) return null;
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Sends a message to every script on the object, enabled or not (physics and visibility messages).</summary>
		internal static void SendToScripts(GameObject go, string message, params object[] args)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) Send(mb, message, args);
		}

		static bool Running(MonoBehaviour mb) => mb.m_OnEnableSent && !mb.m_Destroyed && mb.m_GameObject.IsLive;

		/// <summary>Sends a message to every running script (used for Update, LateUpdate and FixedUpdate).</summary>
		internal static void RunMessage(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && Running(mb)) Send(mb, message);
		}

		/// <summary>Sends a message to every script on an active live object (OnApplicationFocus/Pause/Quit).</summary>
		internal static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.IsLive && mb.m_GameObject.activeInHierarchy) Send(mb, message, args);
		}

		/// <summary>Start for every running script that has not had it; repeated for scripts those Starts create.</summary>
		internal static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !Running(mb)) continue;
					mb.m_Started = any = true;
					if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
				}
			}
		}
		#endregion

		#region Activation
		/// <summary>Awake (once) and OnEnable (when enabled) for a script on an active live object.</summary>
		internal static void Wake(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (mb.m_Destroyed || !go.IsLive || !go.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && go.activeInHierarchy)
			{
				mb.m_OnEnableSent = true;
				Send(mb, "OnEnable");
			}
		}

		/// <summary>The hierarchy under <paramref name="root"/> became active: wake its scripts, depth first.</summary>
		internal static void Activate(GameObject root)
		{
			foreach (GameObject go in root.Tree(false))
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb) Wake(mb);
		}

		/// <summary>The hierarchy under <paramref name="root"/> became inactive: OnDisable, and its coroutines stop.</summary>
		internal static void Deactivate(GameObject root)
		{
			var tree = new List<GameObject> { root };
			foreach (Transform child in root.m_Transform.m_Children) GameObject.Collect(child.m_GameObject, tree, false);
			foreach (GameObject go in tree)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb) Disable(mb);
		}

		static void Disable(MonoBehaviour mb)
		{
			StopAllCoroutines(mb);
			if (!mb.m_OnEnableSent) return;
			mb.m_OnEnableSent = false;
			Send(mb, "OnDisable");
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.m_Enabled == value) return;
			b.m_Enabled = value;
			if (!(b is MonoBehaviour mb) || mb.m_GameObject is null) return;
			if (value) Wake(mb);
			else if (mb.m_OnEnableSent)
			{
				mb.m_OnEnableSent = false;
				Send(mb, "OnDisable");
			}
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine is null) throw new NullReferenceException("routine is null");
			GameObject go = owner.m_GameObject;
			if (owner.m_Destroyed || go is null || !go.IsLive || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (ReferenceEquals(c.m_Owner, owner) && ReferenceEquals(c.m_Routine, routine)) Stop(c);
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
		{
			if (c is not null && ReferenceEquals(c.m_Owner, owner)) Stop(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (ReferenceEquals(c.m_Owner, owner)) Stop(c);
		}

		static void Stop(Coroutine c)
		{
			c.m_Done = true;
			if (c.m_Child is not null && c.m_Child.m_Nested) Stop(c.m_Child);
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
		static void Advance(Coroutine c)
		{
			if (c.m_Done || c.m_Running) return;
			bool more;
			c.m_Running = true;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			finally { c.m_Running = false; }
			if (c.m_Done) return;  // stopped from inside
			if (!more)
			{
				c.m_Done = true;
				Coroutine waiter = c.m_Waiter;
				c.m_Waiter = null;
				if (waiter is not null && ReferenceEquals(waiter.m_Child, c)) Advance(waiter);
				return;
			}
			object current = c.m_Routine.Current;
			c.m_Current = current;
			c.m_Frame = Time.frameCount;
			c.m_Child = null;
			switch (current)
			{
				case WaitForSeconds w:
					c.m_Until = Time.time + (double)w.m_Seconds;
					break;
				case CustomYieldInstruction custom:
					_ = custom.keepWaiting;  // starts its clock, as Unity's first MoveNext does
					break;
				case Coroutine child:
					c.m_Child = child;
					if (!child.m_Done) child.m_Waiter = c;
					break;
				case IEnumerator nested:
					var inner = new Coroutine(c.m_Owner, nested) { m_Nested = true };
					c.m_Child = inner;
					s_Coroutines.Add(inner);
					Advance(inner);
					if (!inner.m_Done) inner.m_Waiter = c;
					break;
			}
		}

		/// <summary>Whether a coroutine may resume in the pass after Update.</summary>
		static bool Ready(Coroutine c)
		{
			if (c.m_Child is not null) return c.m_Child.m_Done;
			bool laterFrame = Time.frameCount > c.m_Frame;
			switch (c.m_Current)
			{
				case WaitForEndOfFrame _:
				case WaitForFixedUpdate _: return false;
				case WaitForSeconds _: return laterFrame && Time.time >= c.m_Until;
				case CustomYieldInstruction custom: return laterFrame && !custom.keepWaiting;
				case AsyncOperation op: return laterFrame && op.isDone;
				default: return laterFrame;  // null and anything else: the next frame
			}
		}

		/// <summary>The coroutine pass after Update.</summary>
		internal static void ResumeCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && !c.m_Running && Ready(c)) Advance(c);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		/// <summary>Resumes the coroutines that were waiting for WaitForEndOfFrame or WaitForFixedUpdate.</summary>
		internal static void ResumeWaiting<T>() where T : YieldInstruction
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && !c.m_Running && c.m_Child is null && c.m_Current is T) Advance(c);
		}
		#endregion

		#region Destruction
		internal static void QueueDestroy(Object obj)
		{
			if (obj.m_DestroyPending) return;
			obj.m_DestroyPending = true;
			s_PendingDestroy.Add(obj);
		}

		/// <summary>Carries out the Destroy calls of this frame, and those made meanwhile by OnDestroy.</summary>
		internal static void ProcessDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object obj in batch) DestroyNow(obj);
			}
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			switch (obj)
			{
				case GameObject go:
					DestroyTree(go);
					break;
				case Transform t:
					t.m_DestroyPending = false;
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					break;
				case Component c:
					if (c is MonoBehaviour mb)
					{
						Disable(mb);
						if (mb.m_Awoken) Send(mb, "OnDestroy");
					}
					c.m_GameObject?.m_Components.Remove(c);
					c.m_Destroyed = true;
					break;
				case ScriptableObject so:
					Send(so, "OnDisable");
					Send(so, "OnDestroy");
					so.m_Destroyed = true;
					break;
				default:
					obj.m_Destroyed = true;
					break;
			}
		}

		/// <summary>Destroys a GameObject and its descendants: OnDisable for all, then OnDestroy for those that woke.</summary>
		static void DestroyTree(GameObject root)
		{
			List<GameObject> tree = root.Tree(true);
			foreach (GameObject go in tree)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb) Disable(mb);
			foreach (GameObject go in tree)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			root.m_Transform.m_Parent?.m_Children.Remove(root.m_Transform);
		}

		/// <summary>Destroys at once the root objects of a scene being unloaded or replaced.</summary>
		internal static void DestroyScene(int handle)
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Scene == handle && go.m_Transform.m_Parent is null) DestroyNow(go);
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
		}
		#endregion

		/// <summary>Live components (or GameObjects) of that type on active objects, in creation order.</summary>
		internal static List<Object> FindObjects(Type type, bool firstOnly)
		{
			var found = new List<Object>();
			foreach (GameObject go in s_GameObjects)
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c)) found.Add(c);
				if (firstOnly && found.Count > 0) break;
			}
			return found;
		}

		/// <summary>The application quits: OnApplicationQuit, then every live object is destroyed and the first scene
		/// is loaded alone again, so that a later run starts afresh.</summary>
		internal static void Quit()
		{
			Broadcast("OnApplicationQuit");
			foreach (GameObject go in s_GameObjects.ToArray())
				if (go.IsLive && go.m_Transform.m_Parent is null) DestroyNow(go);
			ProcessDestroys();
			s_Coroutines.Clear();
			SceneManagement.SceneManager.Reset();
			Time.ResetLevelLoad();
		}
	}
}
