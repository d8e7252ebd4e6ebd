/*
 * A trigger area that tracks grounded entities standing in it and lifts them by offset while they
 * stay. Start turns every child collider into a trigger, and trigger contact runs AttemptEnter.
 * Enter turns off collision, records an exit-not-before time, subscribes to OnWillDisable and
 * applies the offset. Each frame, m_Update calls AttemptExit for tracked entities that are alive,
 * active and past the delay. Subclasses extend Enter and Exit, and Contains reads enterTimeLookup,
 * so that dictionary and entities are kept in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	public abstract class Zone : MonoBehaviour
	{
		#region Fields
		[SerializeField]
		private float baseLevel;
		[SerializeField]
		protected float offset;

		protected List<Entity> entities;
		protected Dictionary<Entity, float> enterTimeLookup;

		private const float MIN_DELAY_FOR_EXIT = 0.2f;

		#endregion

		#region Properties
		public Collider2D[] m_Colliders { get; private set; }
		/// <summary>
		/// Returns the live list itself, so callers see membership change as entities enter and
		/// exit.
		/// </summary>
		public List<Entity> m_Entities => entities;
		public Vector2 Position => transform.position;
		protected float m_GroundLevel => baseLevel + StageManager.GroundLevel;

		#endregion

		#region Methods
		private void Start()
		{
			entities = new List<Entity>();
			enterTimeLookup = new Dictionary<Entity, float>();

			m_Colliders = GetComponentsInChildren<Collider2D>();
			foreach (var collider in m_Colliders)
				collider.isTrigger = true;
		}

		private void Update()
		{
			m_Update(Time.deltaTime);
		}

		protected virtual void m_Update(float deltaTime)
		{
			// Same clock as the stored enter times, which Enter sets from Time.time.
			float time = Time.time;
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				// Dead or inactive entities are skipped, not removed; they can still leave through
				// E_OnWillDisable or a later pass.
				if (!entities[i].IsAlive || !entities[i].gameObject.activeInHierarchy || enterTimeLookup[entities[i]] > time)
					continue;

				AttemptExit(entities[i]);
			}
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			Entity e = EntityManager.GetEntityByCollider(other);
			if (!e) return;

			AttemptEnter(e);
		}

		private void OnTriggerStay2D(Collider2D other)
		{
			Entity e = EntityManager.GetEntityByCollider(other);
			if (!e) return;

			AttemptEnter(e);
		}

		protected virtual void AttemptEnter(Entity e)
		{
			if (CanEnter(e))
				Enter(e);
		}

		protected virtual void AttemptExit(Entity e)
		{
			if (CanExit(e))
				Exit(e);
		}

		public bool Contains(Entity e)
		{
			return enterTimeLookup.TryGetValue(e, out float fixedTime);
		}

		public bool CanEnter(Entity e)
		{
			// Unlike Ledge, entering also needs the entity to be grounded, so an airborne entity
			// passes through without entering.
			return !Contains(e)
				&& e.IsAlive 
				&& e.gameObject.activeInHierarchy 
				&& e.GetYOffset() >= m_GroundLevel + offset
				&& e.IsGrounded;
		}

		public bool CanExit(Entity e)
		{
			// Leaving the ground exits at once; a grounded entity exits only when it is clear of
			// every collider's bounds, active, and at or above ground level.
			return Contains(e) && (!e.IsGrounded || (!IsWithinColliderBounds(e) && e.gameObject.activeInHierarchy && e.GetYOffset() >= m_GroundLevel));
		}

		public virtual void Enter(Entity e)
		{
			if (Contains(e))
				return;

			SetIgnoreCollision(e.m_Collider, true);

			entities.Add(e);
			e.OnWillDisable += E_OnWillDisable;
			enterTimeLookup.Add(e, Time.time + MIN_DELAY_FOR_EXIT);

			e.AddOffset(OffsetType.Ledge, offset);
		}

		public virtual void Exit(Entity e)
		{
			if (!Contains(e)) return;

			entities.Remove(e);
			enterTimeLookup.Remove(e);

			// A destroyed entity is still removed from both collections above but gets no offset
			// or collision reset.
			if (!e) return;

			e.AddOffset(OffsetType.Ledge, 0f);
			SetIgnoreCollision(e.m_Collider, false);
		}

		private void SetIgnoreCollision(Collider2D col, bool value)
		{
			if (!col) return;

			for (int i = 0; i < m_Colliders.Length; i++)
			{
				if (!m_Colliders[i]) continue;

				Physics2D.IgnoreCollision(m_Colliders[i], col, value);
			}
		}

		private bool IsWithinColliderBounds(Entity e)
		{
			for (int i = 0; i < m_Colliders.Length; i++)
			{
				if (m_Colliders[i].bounds.Intersects(e.m_Collider.bounds))
					return true;
			}
			return false;
		}

		private void E_OnWillDisable(object sender, EventArgs e)
		{
			Entity a = (sender as Entity);

			a.OnWillDisable -= E_OnWillDisable;

			if (a)
				Exit(a);
		}

		private void OnDrawGizmos()
		{
			DrawGizmos();
		}

		protected virtual void DrawGizmos()
		{
		}
		#endregion
	}
}
