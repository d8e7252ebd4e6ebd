/*
 * Ground-level wave that drops in on start and damages grounded players it overlaps, once each per
 * activation. StartSetup caches components and the box collider, sets up attack data and calls
 * Activate. Activate disables the collider and enters the stage in DropIn, a Chase state limited
 * by maxDuration. Each update emits trail particles and runs the base update. Once on stage, it
 * either reverts to the default state after rising to MaxY of the viewport, or applies splash
 * damage over the collider's box.
 */
using System.Collections.Generic;
using UnityEngine;
using Briralio.AI;

namespace Briralio {
	public class Shockwave : Actor {
		#region Private Fields

		private BoxCollider2D boxCollider;

		[Header("Shockwave")]
		[Space]
		[SerializeField]
		float maxDuration = 5f;
		/// <summary>
		/// Actors already damaged in this activation. Subclasses share it, and it is cleared on
		/// Enable.
		/// </summary>
		protected HashSet<Entity> hitEntities = new HashSet<Entity>();

		const int SHOCKWAVE_PARTICLE_COUNT = 3;
		#endregion

		#region Start/Destroy

		protected override void AwakeSetup() {
			base.AwakeSetup();	
		}

		protected override void StartSetup() {
			CacheComponents();

			boxCollider = GetComponent<BoxCollider2D>();

			InitializeAttackData();
			InitializeDamageInfo();

			Activate();
		}

		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.Idle, new State_Idle());
			FSM.AddState(ActionType.DropIn, new State_Chase(maxDuration));
		}

		protected override void Enable() {
			hitEntities.Clear();
			base.Enable();
		}

		protected override void Disable() {
			base.Disable();
		}

		#endregion

		#region Update

		public override void m_Update(float deltaTime) {
			EmitParticle();

			base.m_Update(deltaTime);

			if (HasEnteredStage) {
				// A viewport y of 0.6 is 60% up the screen. At or above it, the wave stops without
				// dealing damage that frame.
				if(GameCamera.m_Camera.WorldToViewportPoint(Position3D).y >= MaxY) {
					RevertToDefaultState(false);
					return;
				}
				SplashDamage();
			}
		}
		// Shouldn't be too much more to add here, damage logic and checking for direction
		// can be handled by Entity and its derivatives

		protected virtual void EmitParticle() {
			if(Time.frameCount % 2 == 0) {
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Shocktrail, Position, 1, false);
			}
		}

		protected virtual void SplashDamage() {
			// The box is the collider's size, centred on Position plus the collider offset.
			// Without a collider it has zero size.
			Collider2D[] hits = Physics2D.OverlapBoxAll(Position + Offset, Size, 0f, Masks.Player);

			// Damage all players
			for (int i = 0; i < hits.Length; ++i) {
				Actor a = EntityManager.GetActorByCollider(hits[i]);
				// Airborne players are skipped, so jumping avoids the wave.
				if (!a || !a.IsGrounded) {
					continue;
				}

				SplashDamage(a);
			}
		}

		protected virtual void SplashDamage(Actor a) {
			// Add returns false for an actor already hit, so each actor takes damage once per
			// activation.
			if(!hitEntities.Add(a)) {
				return;
			}

			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Shockwave, Position, SHOCKWAVE_PARTICLE_COUNT, false);
			a.Hit(new DamageInfo(this, a, AttackPower, DamageType.Shockwave, true));
			PlayHitSound();
		}
		#endregion

		#region Getters
		/// <summary>
		/// Both overrides return true for every entity and direction.
		/// </summary>
		internal override bool ShouldDamageIgnore(Entity e, AttackDirection attackDir) {
			return true;
		}

		protected override bool ShouldBypassScan(Entity e, AttackDirection attackDir) {
			return true;
		}
		#endregion

		/// <summary>
		/// Stops collider and enables movement
		/// </summary>
		void Activate() {
			// Entering twice is prevented once the wave is on stage.
			if (HasEnteredStage) return;

			// Just enter instantly
			boxCollider.enabled = false; // Disable collider for screen entrance
			EnterStage(EnterStageType.DropIn);
			PlayWaveBeginSound();
		}

		protected void PlayWaveBeginSound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.RockSmash, Position);
		}

		protected void PlayHitSound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundPound, Position);
		}

		public override bool IsCapableOfBeingThrown() {
			return false;
		}

		void OnDrawGizmos() {
			// Fetched again so the gizmo can be drawn before StartSetup has cached the collider.
			boxCollider = GetComponent<BoxCollider2D>();
			if (!boxCollider) {
				return;
			}

			// Draw box
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(transform.position + new Vector3(Offset.x, Offset.y, 0f), Size);
		}

		/// <summary>
		/// Subclasses override this cutoff, and the boulder makes it unbounded.
		/// </summary>
		protected virtual float MaxY { get { return 0.6f; } }
		protected Vector2 Size { get { return boxCollider ? boxCollider.size : Vector2.zero; } }
		protected Vector2 Offset { get { return boxCollider ? boxCollider.offset : Vector2.zero; } }
		protected override float ShadowInterpolator { get { return 0.1f; } }
	}//end Shockwave
}//end namespace
