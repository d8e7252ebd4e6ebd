/*
 * Shockwave variant that rolls right as a bouncing boulder and damages any vulnerable character it
 * touches. It replaces the shockwave states with Idle and a rolling DropIn state. It bounces to a
 * random height whenever grounded and scans the Character mask instead of the Player mask. Effects
 * and damage are skipped while its sprite is not fully opaque.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio {
	public class RollingBoulder : Shockwave {
		#region Private Fields
		[Header("Rolling Boulder")]
		const int SHOCKWAVE_PARTICLE_COUNT = 3;
		#endregion

		#region Start/Destroy
		/// <summary>
		/// Base is not called, so the Chase state is replaced by the rolling state.
		/// </summary>
		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.Idle,		new State_Idle());
			FSM.AddState(ActionType.DropIn,		new State_RollingBoulder(Vector2.right));
		}

		protected override void Enable() {
			// Raised by half its height through a Hover offset before enabling.
			AddOffset(OffsetType.Hover, GetHalfHeight());
			hitEntities.Clear();
			base.Enable();
		}

		protected override void Disable() {
			hitEntities.Clear();
			base.Disable();
		}

		#endregion

		#region Update	
		protected override void EmitParticle() {
			if (m_Renderer.color.a < 1f) return;

			if(Time.frameCount % 2 == 0) {
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, Position, 1, false);
			}
		}

		protected override void SplashDamage() {
			if (m_Renderer.color.a < 1f) return;

			if (IsGrounded) {
				ShakeCamera(Weight);
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundFlop, Position, 0.5f, 0.25f);

				ForceJump(Random.value); // Bounce randomly
			}

			Collider2D[] hits = Physics2D.OverlapBoxAll(Position + Offset, Size, 0f, Masks.Character);

			// Damage all actors
			for (int i = 0; i < hits.Length; ++i) {
				Actor a = EntityManager.GetActorByCollider(hits[i]);
				if (!a) continue;
				SplashDamage(a);
			}
		}

		protected override void SplashDamage(Actor a){
			// hitEntities.Add is checked last, so only live, vulnerable actors are recorded, and
			// each is recorded at most once per activation.
			if (!a.IsInVulnerableState() || !a.IsAlive || !hitEntities.Add(a)) {
				return;
			}

			// Shadow man special
			if (a.IsShadowEnemy()) {
				// Shadow enemies dodge instead of taking damage. They are already in hitEntities,
				// so they dodge once per activation.
				a.ChangeState(ActionType.ShadowDodge);
				return;
			}

			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Hit, Position, SHOCKWAVE_PARTICLE_COUNT, false);
			a.Hit(new DamageInfo(this, a, AttackPower, DamageType.Standard, true));
			PlayHitSound();
		}
		#endregion

		/// <summary>
		/// Unbounded, so the base class's viewport-height cutoff never ends the boulder.
		/// </summary>
		protected override float MaxY { get { return float.MaxValue; } }
	}//end RollingBoulder
}//end namespace
