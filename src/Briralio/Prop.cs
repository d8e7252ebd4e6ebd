/*
 * Gives a game entity hit points, hit handling and a registry of up to two actors attacking it
 * from the left or right. Hit checks the damage type against grounded state, adds perk-based
 * damage for player attackers, clamps health through DepleteHealth, plays sounds, rumbles, queues
 * a global HitEvent, and then either calls Death or fires OnHit. Max health is the serialized
 * health captured at AwakeSetup plus perk bonuses, and Disable restores health to that value. The
 * attacker dictionary is filled through SetAttacker, pruned by global death and exit-stage events,
 * and its NPCs are told to clear their targets when the prop is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio {
	public class Prop : Entity {
		[Space]
		[SerializeField] private int health;

		/// <summary>
		/// Set from the serialized health in AwakeSetup; BaseMaxHealth falls back to current health
		/// while this is still below 1.
		/// </summary>
		private int baseMaxHealth;
		protected Actor lastAttacker;

		/// <summary>
		/// Maps each actor targeting this prop to the side it attacks from; the initial capacity
		/// matches MAX_ATTACKERS, and HasFreeAttackerSide and SetAttacker check the slot limit
		/// against Count.
		/// </summary>
		protected Dictionary<Actor, AttackSide> attackersLookup = new Dictionary<Actor, AttackSide>(MAX_ATTACKERS);
		const int MAX_ATTACKERS = 2;
		const float MAX_SHAKE_HOP = 0.5f;

		#region Events
		public event EventHandler OnHeal;
		public event EventHandler OnHurt;
		public event EventHandler<EventArgs<bool>> OnHit;
		public event EventHandler OnKO;
		public event EventHandler OnDyingGroan;
		#endregion


		#region Built-In Methods
		protected override void AwakeSetup() {
			base.AwakeSetup();
			// Captures the inspector value before any damage can change health, so later perk
			// bonuses are added on top of an unchanged base.
			baseMaxHealth = health;
		}

		protected override void Destroy() {
			base.Destroy();

			// Outside play mode only the base teardown runs; attacker cleanup touches live NPCs.
			if( !Application.isPlaying ) { return; }
			//When destroyed, this prop may leave attackers without a valid target, so we need to make sure the attackers get new targets first
			var attackersToLoop = new List<NPC>();
			foreach( var attackerPair in attackersLookup ) {
				// Actors that are not NPCs become null here, and the Unity truth check below skips
				// them along with destroyed NPCs.
				var newAttacker = attackerPair.Key as NPC;
				attackersToLoop.Add( newAttacker );
			}
			for( int i = attackersToLoop.Count - 1; i >= 0; i-- ) {
				if( attackersToLoop[i] ) {
					attackersToLoop[i].ClearTarget();
				}
				attackersToLoop.RemoveAt( i );
			}
		}

		protected override void StartSetup() {
			base.StartSetup();
		}

		protected override void Disable() {
			base.Disable();
			health = GetMaxHealth();			//Subbies/difficulty/powerups may impact hp, so update it
		}

		/// <summary>
		/// Add and remove use the same handler method groups, so toggling subscription leaves no
		/// stale listener on the global EventManager.
		/// </summary>
		protected override void SubscribeLifetimeEvents( bool shouldSubscribe ) {
			base.SubscribeLifetimeEvents( shouldSubscribe );

			if( shouldSubscribe ) {
				EventManager.AddGlobalListener<CameraShakeEvent>( HandleOnCameraShake );
				EventManager.AddGlobalListener<DeathEvent>( HandleOnDeath );
				EventManager.AddGlobalListener<ExitStageEvent>( HandleOnExitStage );
			} else {
				EventManager.RemoveGlobalListener<CameraShakeEvent>( HandleOnCameraShake );
				EventManager.RemoveGlobalListener<DeathEvent>( HandleOnDeath );
				EventManager.RemoveGlobalListener<ExitStageEvent>( HandleOnExitStage );
			}
		}

		protected override void UpdateVerticalVelocity( float deltaTime ) {		//Vertical velocity is updated separately per entity due to the hit/combat code
			// Zero or near-zero deltaTime (either sign) and a missing renderer both skip the jump
			// update.
			if( Mathf.Abs( deltaTime ) < float.Epsilon || !m_Renderer ) { return; }
			if( m_Renderer.transform != transform ) {			//If this object has a child renderer, the jump system is handled there
				if( IsGrounded ) {											//If grounded, reset velocity
					JumpVelocity = 0f;
					AddOffset(OffsetType.Jump, m_CurrentGroundLevel);
				} else {													//Adjust the entity's height based on the elapsed time
					// Mathf.Max keeps the jump offset from dropping below ground level; with
					// ground 0, offset 1, JumpVelocity -2 and deltaTime 0.1, the new offset is
					// max(0, 1 - 0.2 * JUMP_DELTA_TIME_MULTIPLIER).
					AddOffset(OffsetType.Jump, Mathf.Max(m_CurrentGroundLevel, GetYOffset(OffsetType.Jump) + (JumpVelocity * deltaTime * JUMP_DELTA_TIME_MULTIPLIER)));
					// Landing only scuffles the ground once the entity has entered the stage.
					if( HasEnteredStage && GetYOffset(OffsetType.Jump) <= m_CurrentGroundLevel ) {
						ScuffleGround();
					}
				}
				// Gravity is added even on grounded frames, but the grounded branch zeroes
				// velocity first on the next frame.
				JumpVelocity += Gravity * deltaTime * JUMP_DELTA_TIME_MULTIPLIER;		//Add gravity to the velocity and repeat
			}
		}

		/// <summary>
		/// Called with this; a prop must be grounded to hop, and actors must also be Heftable while
		/// non-actors must still be alive.
		/// </summary>
		bool ShouldCameraShakeHop( Prop e ) {
			bool isValid = IsGrounded;
			if( e is Actor ) {
				isValid &= e is Heftable;
			} else {
				isValid &= e.IsAlive;
			}
			return isValid;
		}

		void HandleOnCameraShake( CameraShakeEvent e ) {
			if( !ShouldCameraShakeHop( this ) ) { return; }
			Vector2 shakeDir = Position - e.Source;
			// Pow with exponent 1 leaves the value unchanged, so midpoint is 1 -
			// clamp01(squaredDistance / 10); at distance 2 this is 1 - 0.4 = 0.6 and the jump
			// force is 3 * Magnitude, and from about 3.16 units away the force is 0.
			float midpoint = 1 - Mathf.Pow( Mathf.Clamp01( shakeDir.sqrMagnitude / 10 ), 1 );
			ForceJump( 5 * e.Magnitude * midpoint );
		}

		/// <summary>
		/// Frees the dead actor's side; DeathEvents for non-actor props are ignored because only
		/// actors are stored.
		/// </summary>
		void HandleOnDeath( DeathEvent e ) {
			if( !e.Victim || !(e.Victim is Actor) ) { return; }
			attackersLookup.Remove( e.Victim as Actor );
		}

		void HandleOnExitStage( ExitStageEvent e ) {
			if( !e.Victim || !(e.Victim is Actor) ) { return; }
			attackersLookup.Remove( e.Victim as Actor );
		}
		#endregion


		#region Virtual Methods
		public virtual bool IsVulnerableToLungeBy( Actor attacker ) { return true; }
		public virtual bool IsVulnerableToSlideBy( Actor attacker ) { return true; }
		public virtual bool IsVulnerableToGroundPoundBy( Actor attacker ) { return true; }

		/// <summary>
		/// Shockwave damage only lands on grounded props, AirborneOnly only on airborne ones, and
		/// every other type always lands.
		/// </summary>
		protected bool IsVulnerableToDamageType( DamageType type ) {
			switch( type ) {
				case DamageType.Shockwave:
					if( !IsGrounded ) { return false; }
					break;
				case DamageType.AirborneOnly:
					if( IsGrounded ) { return false; }
					break;
			}
			return true;
		}
		#endregion


		#region Rumble
		/// <summary>
		/// Makes a prop visually shake.
		/// </summary>
		/// <param name="pos">World position at which the prop should get the shock value from.</param>
		/// <param name="magnitude">How strong the shake effect is.</param>
		/// <param name="duration">How long the shake lasts for.</param>
		public virtual void Rumble( Vector2 pos, float magnitude, float duration = 0.5f ) { }
		/// <summary>
		/// Uses the prop's own position as the shake source.
		/// </summary>
		public void Rumble( float magnitude, float duration = 0.5f ) {
			Rumble( Position, magnitude, duration );
		}
		#endregion


		#region Hit/Health/Death
		/// <summary>
		/// Props already at zero health ignore hits. The perk boost is added before depletion, so
		/// sounds, rumble strength and the HitEvent all use the boosted damage. Death runs before
		/// OnKO fires, so KO listeners see the object already deactivated.
		/// </summary>
		public virtual void Hit( DamageInfo damageInfo ) {
			if( Health <= 0 || !IsVulnerableToDamageType( damageInfo.type ) ) { return; }
			lastAttacker = damageInfo.attacker;
			HitEffect();
			damageInfo.damage += GetDamageBoost( damageInfo.attacker );
			DepleteHealth( damageInfo.damage );

			damageInfo.hit = this;
			if( Health <= 0 ) {
				PlayKnockOutSound();
			} else {
				PlayHitSound( damageInfo.hitSound, damageInfo.isKnockdown );
			}
			Rumble( lastAttacker ? lastAttacker.Position : Position, (float)damageInfo.damage );
			FireHitEvent( damageInfo );

			if( Health <= 0 ) {
				Death();
				FireOnKOHit();
			} else {
				FireOnHit( damageInfo.isKnockdown );
			}
		}

		/// <summary>
		/// Only player attackers get a boost. The KILL_GRAY_SQUIRREL perk applies to every entity
		/// type and a type-specific perk is added for the listed types; for example, perk values 1
		/// and 2 on a Beaver give +3 damage.
		/// </summary>
		protected int GetDamageBoost( Actor attacker ) {
			if( !attacker || !attacker.IsPlayer ) { return 0; }	
			int perkValue = ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_GRAY_SQUIRREL );
			switch( m_EntityType ) {
				case EntityType.Beaver:				perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_BEAVERS );				return perkValue;
				case EntityType.ClubRat:			perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_CLUB_RATS );				return perkValue;
				case EntityType.Mole:				perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_MOLES );					return perkValue;
				case EntityType.MouseThief:			perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_MICE );					return perkValue;
				case EntityType.Porcupine:			perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_PORCUPINES );			return perkValue;
				case EntityType.Raccoon:			perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_RACCOONS );				return perkValue;
				case EntityType.RedSquirrel:		perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_RED_SQUIRRELS );		return perkValue;
				case EntityType.Snowman:			perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_FROSTYS );				return perkValue;
				case EntityType.SpearRat:			perkValue += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.KILL_SPEAR_RATS );			return perkValue;
				default:															return perkValue;
			}
		}

		internal void ReplenishHealth( int heal ) {
			HealEffect();
			health += heal;
			// Clamped to [0, max]: health 8, max 10 and heal 5 give 13, which is clamped to 10.
			// OnHeal fires even when nothing changed.
			health = Mathf.Clamp( health, 0, GetMaxHealth() );
			OnHeal.Fire( this, EventArgs.Empty );
		}

		internal void ReplenishAllHealth() {
			ReplenishHealth( GetMaxHealth() );
		}

		internal void DepleteHealth( int damage ) {
			health -= damage;
			// The same clamp keeps health from going below zero when damage exceeds the remaining
			// health.
			health = Mathf.Clamp( health, 0, GetMaxHealth() );
			OnHurt.Fire( this, EventArgs.Empty );
		}

		/// <summary>
		/// Routing through Replenish/Deplete keeps the heal effect and the OnHeal/OnHurt events
		/// firing; an equal value does nothing, and values above max are clamped.
		/// </summary>
		internal void SetHealth( int hp ) {
			if( hp > Health ) {
				ReplenishHealth( hp - Health );
			} else if( hp < Health ) {
				DepleteHealth( Health - hp );
			}
		}

		internal virtual void PlayKnockOutSound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound( SoundType.Hit_KO, Position, 1, 1 );
		}

		internal void FireDeathGroanEvent() {
			OnDyingGroan.Fire();
		}

		internal virtual void Death() {
			// An already inactive prop returns here, so a second Death call does not queue another
			// DeathEvent.
			if( !gameObject.activeInHierarchy ) { return; }
			EventManager.QueueGlobalEvent( new DeathEvent( this, this ) );
			gameObject.SetActive( false );
		}

		/// <summary>
		/// Health is refilled before reactivation so that listeners of ReviveEvent see a full,
		/// active prop.
		/// </summary>
		internal virtual void Revive() {
			ReplenishHealth( GetMaxHealth() );
			gameObject.SetActive( true );
			EventManager.QueueGlobalEvent( new ReviveEvent( this, this ) );
		}

		internal void FireOnHit( bool isKnockdown ) {
			OnHit.Fire( this, new EventArgs<bool>( isKnockdown ) );
		}

		protected void FireOnKOHit() {
			OnKO.Fire( this, EventArgs.Empty );
		}

		protected void FireHitEvent( DamageInfo info ) {
			// The event position is jittered by up to 0.3 units on each axis around Center.
			EventManager.QueueGlobalEvent( new HitEvent( this, info, Center + new Vector2( UnityEngine.Random.Range(-0.3f,0.3f), UnityEngine.Random.Range( -0.3f, 0.3f ) ) ) );
		}

		/// <summary>
		/// Only the three listed entity types get perk bonuses, two perks each; every other type
		/// returns the base value.
		/// </summary>
		internal int GetMaxHealth() {
			int max = BaseMaxHealth;
			switch( m_EntityType ) {
				case EntityType.Grey:
					max += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.BALANCE_IS_KEY );
					max += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.BALANCE_IS_KEY_PLUS );
					break;
				case EntityType.Cheeks:
					max += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.SIZE_MATTERS );
					max += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.SIZE_MATTERS_PLUS );
					break;
				case EntityType.Red:
					max += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.FIRE_AND_FURY );
					max += ServiceLocator<AchievementProvider>.GetService().GetPerkValue( AchievementID.FIRE_AND_FURY_PLUS );
					break;
			}
			return max;
		}

		internal string GetMaxHealthString() {
			int maxHp = GetMaxHealth();
			if( maxHp > BaseMaxHealth ) {
				// The lime rich-text color marks a max raised above base by perks.
				return string.Format( "<color=lime>{0}</color>", maxHp.ToString() );
			} else {
				return maxHp.ToString();
			}
		}
		#endregion


		#region Attackers
		/// <summary>
		/// HasAttacker needs an entry whose side is not None, while IsBeingTargetedBy accepts any
		/// entry. The entity must be an Actor, because the cast otherwise gives a null key, which
		/// Dictionary.TryGetValue rejects.
		/// </summary>
		public bool HasAttacker( Entity e ) {
			AttackSide att;
			return attackersLookup.TryGetValue( e as Actor, out att ) && att != AttackSide.None;
		}

		public bool IsBeingTargetedBy( Entity e ) {
			AttackSide att;
			return attackersLookup.TryGetValue( e as Actor, out att );
		}

		public bool IsBeingTargeted() {
			return attackersLookup.Count > 0;
		}

		public bool IsBeingTargeted( AttackSide side ) {
			foreach( var attacker in attackersLookup ) {
				if( attacker.Value == side ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Counts entries only, so an entry with side None still takes a slot.
		/// </summary>
		public bool HasFreeAttackerSide() {
			return attackersLookup.Count < MAX_ATTACKERS;
		}

		public void ClearAttacker( Actor a ) {
			attackersLookup.Remove( a );
		}

		/// <summary>
		/// An existing attacker keeps the requested side if it is free or already held, otherwise
		/// takes the opposite side, and is removed if neither is free. A new attacker is added
		/// directly while there is room. When both slots are full, it takes the place of the first
		/// NPC that is farther away.
		/// </summary>
		public void SetAttacker( Entity e, AttackSide side ) {
			var actor = e as Actor;
			if( !actor ) { return; }
			AttackSide att;
			//Existing - Remove the old attack side.  Enemy will switch to a free side if there are spots still available
			if( attackersLookup.TryGetValue( actor, out att ) ) {			
				if( IsSideFree( actor, side ) ) {
					attackersLookup[actor] = side;
				} else if( IsSideFree( actor, side.GetOppositeAttackSide() ) ) {
					attackersLookup[actor] = side.GetOppositeAttackSide();
				} else {
					ClearAttacker( actor );
				}
				//New
			} else if( attackersLookup.Count >= MAX_ATTACKERS ) {					//If there are no slots left, see if there is an attacker who we can replace that is farther away than the current attacker
				// Squared distances are compared because they keep the same ordering without a
				// square root.
				float sqDist = (e.Position - Position).sqrMagnitude;
				foreach( var attacker in attackersLookup ) {						//If the attacker is farther away, make this new enemy take their spot
					// Attackers that are not NPCs are never displaced.
					if( !(attacker.Key is NPC) ) { continue; }
					var en = attacker.Key as NPC;
					if( !en ) {													//Enemy target was destroyed and we somehow didn't catch it with the entity destroying event
						attackersLookup.Add( actor, side );
						break;
					}
					float compDist = (en.Position - Position).sqrMagnitude;
					// If no stored NPC is farther than the newcomer, the newcomer is not added.
					if( sqDist < compDist ) {
						en.ClearTarget();
						attackersLookup.Add( actor, side );
						break;
					}
				}
			} else {
				attackersLookup.Add( actor, side );
			}
		}

		/// <summary>
		/// A side counts as free for an actor that already holds it, so re-requesting the current
		/// side succeeds.
		/// </summary>
		public bool IsSideFree( Actor a, AttackSide side ) {
			AttackSide att;
			if( attackersLookup.TryGetValue( a, out att ) ) {
				if( side == att ) {
					return true;
				}
			}
			return IsSideFree( side );
		}

		public bool IsSideFree( AttackSide side ) {
			foreach( var attacker in attackersLookup ) {
				if( attacker.Value == side ) {
					return false;
				}
			}
			return true;
		}
		#endregion
		/// <summary>
		/// Checks whether or not a side has an obstruction in the way preventing an enemy from approaching it.
		/// </summary>
		public bool IsSideFreeOfObstruction( AttackSide side ) {
			// The collider must be a BoxCollider2D, otherwise boxCol is null. The probe keeps full
			// width and 10% height and is shifted one collider width sideways: size (2, 1) probes
			// a 2 by 0.1 box centered 2 units left or right. Any side other than Left probes to
			// the right.
			var boxCol = m_Collider as BoxCollider2D;
			Vector2 size = boxCol.size;
			size.y *= 0.1f;
			Vector2 offset = boxCol.offset;
			bool isFree = !Physics2D.OverlapBox( Position + offset + (size.x * (side == AttackSide.Left ? Vector2.left : Vector2.right)), size, 0, Masks.Obstruction );
			Debug.DrawLine( Position + offset, Position + offset + (size.x * (side == AttackSide.Left ? Vector2.left : Vector2.right)), isFree ? Color.green : Color.red, 0.5f );
			return isFree;
		}
		#region Combat Side
		public AttackSide GetClosestAttackSide( Vector2 refPoint ) {
			// Mathf.Sign returns 1 for zero, so a point at the same x counts as Right.
			return Mathf.Sign( refPoint.x - Position.x ) < 0 ? AttackSide.Left : AttackSide.Right;
		}

		public AttackSide GetAttackSideClosestToCam() {
			return GetClosestAttackSide( GameCamera.Position );
		}
		/// <summary>
		/// Given a position, it'll return a free attack side
		/// </summary>
		/// <param name="refPoint">Position the side is chosen relative to.</param>
		/// <returns>If no free side, it returns AttackSide.None</returns>
		public AttackSide GetAvailableAttackSide( Vector2 refPoint ) {
			if( !HasFreeAttackerSide() ) { return AttackSide.None; }
			// A point at the same x gives Right here too; if the near side is already taken, the
			// opposite side is offered instead.
			AttackSide sideClosestTo = refPoint.x < Position.x ? AttackSide.Left : AttackSide.Right;
			if( IsBeingTargeted( sideClosestTo ) ) {
				return sideClosestTo.GetOppositeAttackSide();
			}
			return sideClosestTo;
		}
		#endregion
		#region SFX
		/// <summary>
		/// A knockdown takes priority over the player check, so a knocked-down player hears the
		/// kick sound.
		/// </summary>
		protected virtual void PlayHitSound( SoundType type, bool isKnockdown = false ) {
			//If the hit is a knockdown, play the kick sfx
			if( isKnockdown ) {
				ServiceLocator<SFXProvider>.GetService().EnqueueSound( SoundType.Kick, Position, 1, 1 );
			//If the player was hit, play the Ow sfx
			} else if( IsPlayer ) {
				ServiceLocator<SFXProvider>.GetService().EnqueueSound( SoundType.Ow, Position, 1, 1 );
				//Otherwise, play the given hit sfx
			} else {
				ServiceLocator<SFXProvider>.GetService().EnqueueSound( type, Position, 1, 1 );
			}
		}
		#endregion
		
		#region Gizmos
		protected override void DrawGizmos() {
			base.DrawGizmos();
			Gizmos.color = Color.red;
			if( IsBeingTargeted( AttackSide.Left ) ) {
				// Draws a marker one unit to the left or right for each occupied side.
				Gizmos.DrawWireSphere( transform.position - Vector3.right, 0.2f );
			}
			if( IsBeingTargeted( AttackSide.Right ) ) {
				Gizmos.DrawWireSphere( transform.position + Vector3.right, 0.2f );
			}
		}
		#endregion


		#region Properties
		public int AttackerCount => attackersLookup.Count;
		public override bool IsAlive => Health > 0;
		public int Health => health;
		/// <summary>
		/// Gives 0 when max health is not positive, avoiding a division by zero; 5 of 10 gives 0.5.
		/// </summary>
		public float Health01 => Mathf.Clamp01( GetMaxHealth() > 0 ? health / (float)GetMaxHealth() : 0 );
		/// <summary>
		/// Before AwakeSetup, baseMaxHealth is 0, so the serialized health is reported instead.
		/// </summary>
		public int BaseMaxHealth => baseMaxHealth < 1 ? health : baseMaxHealth;
		/// <summary>
		/// Returns the live dictionary, so edits made through it change the slot logic directly.
		/// </summary>
		public Dictionary<Actor, AttackSide> Attackers => attackersLookup;
		#endregion
	}
}
