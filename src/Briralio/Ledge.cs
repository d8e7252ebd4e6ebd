/*
 * Lets entities walk onto a raised platform that its solid colliders would otherwise block. Start
 * clones each child collider as a trigger, and trigger contact calls AttemptEnter. When CanEnter
 * passes, Enter turns off collision between the entity and the solid colliders, records an
 * exit-not-before time and raises the entity by offset. Each fixed step, m_Update calls
 * AttemptExit for tracked entities that are past that delay and no longer touching. Exit resets
 * the offset and restores collision. Contains reads enterTimeLookup, so entities and that
 * dictionary must change together, and subclasses override Enter and Exit to add behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	public class Ledge : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		private float baseLevel;
		[SerializeField]
		protected float offset;
		[Space]
		[SerializeField]
		private SpriteMask mask;

		/// <summary>
		/// Exit checks skip an entity until 0.2 s of fixed time after it entered.
		/// </summary>
		private const float MIN_DELAY_FOR_EXIT = 0.2f;

		protected List<Entity> entities;
		protected Dictionary<Entity, float> enterTimeLookup;

		#endregion

		#region Properties
		public Collider2D[] m_Colliders { get; private set; }
		public Vector2 Position => transform.position;
		protected float m_GroundLevel => baseLevel + StageManager.GroundLevel;

		#endregion

		#region Methods

		private void Start()
		{
			entities = new List<Entity>();
			enterTimeLookup = new Dictionary<Entity, float>();

			var nonTriggers = GetComponentsInChildren<Collider2D>();
			foreach (var nonTrigger in nonTriggers)
			{
				// Each duplicate is a trigger while the original stays solid; SetIgnoreCollision
				// later skips triggers, so only the solid ones are toggled.
				Collider2D inst = Instantiate(nonTrigger, nonTrigger.transform.parent);
				inst.isTrigger = true;
			}

			// Gathered after cloning, so the array holds both the solid originals and their
			// trigger copies.
			m_Colliders = GetComponentsInChildren<Collider2D>();
		}

		private void FixedUpdate()
		{
			m_Update();
		}

		protected virtual void m_Update()
		{
			float time = Time.fixedTime;
			// Iterates backwards because AttemptExit can remove the current entry from entities.
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				if (entities[i].IsShadowEnemy())
					EmitShadowRipple(entities[i]);

				if (entities[i].IsAlive || entities[i] is FallingHazard)
				{
					// An entity that entered at fixed time 3.0 stores 3.2; at 3.1 it is skipped,
					// and from 3.2 it may exit once no collider touches it.
					if (!entities[i].gameObject.activeInHierarchy || enterTimeLookup[entities[i]] > time || IsTouching(entities[i]))
						continue;

					AttemptExit(entities[i]);
				}
			}
		}

		private void EmitShadowRipple(Entity e)
		{
			if (e.IsAlive && Time.frameCount % 15 == 0)
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.HoverRipple, e.Position);
		}

		private void OnTriggerEnter2D(Collider2D collision)
		{
			Entity e = EntityManager.GetEntityByCollider(collision);
			if (!e) return;

			AttemptEnter(e);
		}

		private void OnTriggerStay2D(Collider2D collision)
		{
			Entity e = EntityManager.GetEntityByCollider(collision);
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
			// Entry only from at or above m_GroundLevel + offset; with base level 1, stage ground
			// 0 and offset 0.5, the y offset must be at least 1.5.
			return !Contains(e)
				&& (!(e is Actor) || (e is Actor && (e as Actor).CanPassThruCliff()))
				&& (e.IsAlive || e is FallingHazard)
				&& e.gameObject.activeInHierarchy 
				&& e.GetYOffset() >= m_GroundLevel + offset;
		}

		public bool CanExit(Entity e)
		{
			// Needs the entity's top (y offset plus half height) at or above ground level; below
			// that it cannot exit, which Cliff treats as having fallen.
			return Contains(e) && e.gameObject.activeInHierarchy && (e.GetYOffset() + e.GetHalfHeight()) >= m_GroundLevel;
		}

		public virtual void Enter(Entity e)
		{
			if (Contains(e))
				return;

			SetIgnoreCollision(e.m_Collider, true);

			entities.Add(e);
			e.OnWillDisable += E_OnWillDisable;
			enterTimeLookup.Add(e, Time.fixedTime + MIN_DELAY_FOR_EXIT);

			// Shadow enemies are tracked and lose collision but are not lifted by the offset.
			if (!e.IsShadowEnemy())
				e.AddOffset(OffsetType.Ledge, offset);
		}

		public virtual void Exit(Entity e)
		{
			if (!Contains(e)) return;

			entities.Remove(e);
			enterTimeLookup.Remove(e);

			// Entries are removed first, so a destroyed entity still leaves both collections; only
			// a live one gets its offset and collision reset.
			if (!e) return;

			e.AddOffset(OffsetType.Ledge, 0f);
			SetIgnoreCollision(e.m_Collider, false);
		}

		private void SetIgnoreCollision(Collider2D col, bool value)
		{
			if (!col) return;

			for (int i = 0; i < m_Colliders.Length; i++)
			{
				if (!m_Colliders[i] || m_Colliders[i].isTrigger) continue;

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

		private bool IsTouching(Entity e)
		{
			for (int i = 0; i < m_Colliders.Length; i++)
			{
				if (Physics2D.IsTouching(m_Colliders[i], e.m_Collider))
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
		#endregion

		private void OnDrawGizmos()
		{
		}
	}
}
