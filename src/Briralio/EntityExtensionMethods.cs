/*
 * Applies area attacks: each DamageSphere variant scans EntityManager's observers, skips ignored
 * ones, tests the rest with IsInRange and sends those in range to Hit, which fills the aggressor's
 * damageInfo and damages the target. The thrown variant measures range from the thrown actor but
 * credits the thrower.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	public static class EntityExtensionMethods
	{
		/// <summary>
		/// Shared buffer returned by the list overload; it is cleared on each call, so a list a
		/// caller holds changes on the next call.
		/// </summary>
		static List<Entity> hits = new List<Entity>();
		/// <summary>
		/// Scaled by upDownMultiplier: a multiplier of 2 allows a Position.y difference of 0.55.
		/// </summary>
		const float UP_DOWN_BASE_RANGE = 0.275f;
		
		public static bool IsShadowEnemy(this Entity entity)
		{
			return !entity.IsPlayer && entity.m_ShadowEnemy;
		}
		
		public static bool DamageSphere(this Actor actor, DamageType type, Entity.AttackDirection attackDir)
		{
			// Kicked targets count here too, since they are added to the list before Hit runs.
			return actor.DamageSphere(actor.AttackPower, type, attackDir, 1f, 1f).Count > 0;
		}
		
		public static List<Entity> DamageSphere(this Actor actor, int damage, DamageType type, Entity.AttackDirection attackDir, float distMultiplier, float upDownMultiplier = 1f)
		{
			hits.Clear();
			
			bool _hasHit = false;
			for (int i = 0; i < EntityManager.Count; i++)
			{
				Entity other = EntityManager.m_Observers[i];
				if (actor.ShouldDamageIgnore(other, attackDir)) {
					continue;
				}
				
				if (actor.IsInRange(other, attackDir, UP_DOWN_BASE_RANGE * upDownMultiplier, distMultiplier))
				{
					hits.Add(other);
					Hit(actor, other, damage, ref _hasHit, type);
				}
			}
			
			return hits;
		}
		
		public static bool DamageSphere(this Entity entity, int damage, Entity.AttackDirection attackDir, float distMultiplier, float upDownMultiplier = 1f)
		{
			Actor actor = entity as Actor;
			// False for entities that are not an Actor.
			return actor && actor.DamageSphere(damage, attackDir, distMultiplier, upDownMultiplier);
		}
		
		public static bool DamageSphere(this Actor actor, int damage, Entity.AttackDirection attackDir, float distMultiplier, float upDownMultiplier = 1f)
		{
			bool _hasHit = false;
			for (int i = 0; i < EntityManager.Count; i++)
			{
				Entity other = EntityManager.m_Observers[i];
				if (actor.ShouldDamageIgnore(other, attackDir)) {
					continue;
				}
				
				if (actor.IsInRange(other, attackDir, UP_DOWN_BASE_RANGE * upDownMultiplier, distMultiplier))
				{
					Hit(actor, other, damage, ref _hasHit);
				}
			}
			
			return _hasHit;
		}
		
		public static bool DamageSphere_Thrown(this Actor thrower, Actor thrown, Entity.AttackDirection attackDir, float distMultiplier, float upDownMultiplier = 1f)
		{
			bool _hasHit = false;
			// Set before the loop so every target struck takes a knockdown.
			thrower.damageInfo.isKnockdown = true;
			for (int i = 0; i < EntityManager.Count; i++)
			{
				Entity other = EntityManager.m_Observers[i];
				if (thrown.ShouldDamageIgnore(other, attackDir)) {
					continue;
				}
				
				if (thrown.IsInRange(other, attackDir, UP_DOWN_BASE_RANGE * upDownMultiplier, distMultiplier))
				{
					Hit(thrower, other, thrown.AttackPower, ref _hasHit);
				}
			}
			
			return _hasHit;
		}
		
		static void Hit(Actor aggressor, Entity hit, int damage, ref bool hasHit, DamageType damageType = DamageType.Standard)
		{
			switch (aggressor.GetLastAttackData().AttackType)
			{
			case AttackType.Kick:
				var kickable = hit as Kickable;
				if (kickable) {
					kickable.Kick(aggressor);
					// Don't let kicked enemies be stomped
					return;
				}
				break;
			}
			
			// Kickable targets that were kicked return earlier, so they never set this flag.
			hasHit = true;
			
			aggressor.damageInfo.type = damageType;
			aggressor.damageInfo.damage = damage;
			aggressor.damageInfo.hit = hit as Prop;
			aggressor.damageInfo.successiveHitCount = aggressor.attackInfo.hitCount;
			
			(hit as Prop).Hit(aggressor.damageInfo);
			
			// Rumble grows with damage: 20 damage gives a strength of 1.5.
			aggressor.Rumble(hit.Position, damage * 0.075f, 0.5f);
			
			// Resetting hitCount on a kill restarts successiveHitCount for the next target.
			if (!hit.IsAlive) {
				aggressor.attackInfo.hitCount = 0;
			}
		}
		
		
		/// <summary>
		/// All of these must hold: Position.y within upDownBase; overlapping vertical spans, each
		/// running from GetYOffset up by height times AttackJumpReachMultiplier; and horizontal
		/// distance within GetAttackRange.
		/// </summary>
		public static bool IsInRange(this Entity e, Entity other, Entity.AttackDirection dir, float upDownBase, float distMultiplier)
		{
			return Mathf.Abs(e.Position.y - other.Position.y) <= upDownBase &&
					e.GetYOffset() + e.GetHeight() * e.AttackJumpReachMultiplier >= other.GetYOffset() &&
					e.GetYOffset() <= other.GetYOffset() + other.GetHeight() * other.AttackJumpReachMultiplier &&
					Mathf.Abs(other.Position.x - e.Position.x) <= e.GetAttackRange(other, dir, distMultiplier);
		}
	}
}
