// Stand-in for UnityEngine (the engine, absent here): Transform, the parent/child hierarchy with positions and
// scales (rotation is not simulated: every rotation is the identity), and RectTransform for UI objects.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Vector3 m_LocalEulerAngles;

		internal Transform() { }

		#region Hierarchy
		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public Transform GetChild(int index) => m_Children[index];

		/// <summary>True when this is <paramref name="parent"/> or lies under it.</summary>
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t is not null; t = t.m_Parent)
				if (ReferenceEquals(t, parent)) return true;
			return false;
		}

		/// <summary>The descendant at a path of child names separated by '/'.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_Children)
					if (child.name == part) { next = child; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (Object.IsNull(parent)) parent = null;
			if (parent is not null && parent.IsChildOf(this))
			{
				Debug.LogError("Cannot make '" + name + "' a child of itself or of its own descendant.");
				return;
			}
			GameObject go = m_GameObject;
			bool wasActive = go.IsLive && go.activeInHierarchy;
			Vector3 worldPosition = position, worldScale = lossyScale;
			Link(parent);
			if (parent is not null) go.Adopt(parent.m_GameObject.m_Scene, parent.m_GameObject.m_IsAsset);
			if (worldPositionStays)
			{
				position = worldPosition;
				m_LocalScale = parent is null ? worldScale : Div(worldScale, parent.lossyScale);
			}
			bool isActive = go.IsLive && go.activeInHierarchy;
			if (!wasActive && isActive) Lifecycle.Activate(go);
			else if (wasActive && !isActive) Lifecycle.Deactivate(go);
		}

		/// <summary>Moves this under <paramref name="parent"/> (last), with no other effect.</summary>
		internal void Link(Transform parent)
		{
			if (m_Parent is not null) m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (parent is not null) parent.m_Children.Add(this);
		}

		public void SetAsLastSibling()
		{
			if (m_Parent is null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Add(this);
		}

		#endregion

		#region Position and scale
		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalEulerAngles; set => m_LocalEulerAngles = value; }
		public Vector3 forward => Vector3.forward;

		public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);

		public Vector3 position
		{
			get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
		}

		public Vector3 TransformPoint(Vector3 position) => this.position + Mul(lossyScale, position);
		public Vector3 InverseTransformPoint(Vector3 position) => Div(position - this.position, lossyScale);
		public Vector3 TransformDirection(Vector3 direction) => direction;
		public void Translate(Vector3 translation) => position += translation;
		public void Translate(Vector3 translation, Space relativeTo) => position += translation;

		internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		/// <summary>Takes the local values of <paramref name="from"/> (Instantiate, RectTransform swap).</summary>
		internal void CopyLocal(Transform from)
		{
			m_LocalPosition = from.m_LocalPosition;
			m_LocalScale = from.m_LocalScale;
			m_LocalEulerAngles = from.m_LocalEulerAngles;
			if (this is RectTransform rt && from is RectTransform source)
			{
				rt.anchorMin = source.anchorMin;
				rt.anchorMax = source.anchorMax;
				rt.pivot = source.pivot;
				rt.sizeDelta = source.sizeDelta;
			}
		}
		#endregion
	}

	/// <summary>A UI object's transform: a rectangle anchored in its parent's rectangle.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>The rectangle in local space, around the pivot; stretched anchors add a share of the parent's size.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Size;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public enum Axis { Horizontal, Vertical }

		/// <summary>Sets the width or height of rect, around the pivot, keeping the anchors.</summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 anchored = AnchoredShare, delta = sizeDelta;
			if (axis == Axis.Horizontal) delta.x = size - anchored.x;
			else delta.y = size - anchored.y;
			sizeDelta = delta;
		}

		Vector2 Size => AnchoredShare + sizeDelta;

		// The part of the size that comes from the anchors' share of the parent's rectangle.
		Vector2 AnchoredShare
		{
			get
			{
				if (!(m_Parent is RectTransform p)) return Vector2.zero;
				Vector2 ps = p.Size;
				return new Vector2(ps.x * (anchorMax.x - anchorMin.x), ps.y * (anchorMax.y - anchorMin.y));
			}
		}
	}
}
