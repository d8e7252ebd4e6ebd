/*
 * Drops a hazard onto the stage once a player-tagged collider enters its trigger, or once a camera
 * shake happens close to it while it is in view. Both paths go through Activate, which disables
 * the trigger collider and starts the DropIn entrance. After that, m_Update counts the time spent
 * on the ground, and SplashDamage runs once that time reaches damageDelay. SplashDamage hits props
 * inside a box sized from the collider and then deactivates the object. The player captured on
 * trigger is credited as the attacker, and the reference is cleared on deactivation.
 */
using UnityEngine;
using Briralio.AI;
using static UnityEngine.Random;
using static Briralio.SoundType;
using static Briralio.ParticleType;

namespace Briralio {
	public class FallingHazard : Actor {
		const int SHOCKWAVE_PARTICLE_COUNT = 1;
		const float SLOW_GRAVITY = -5f;
		const string PLAYER_TAG = "Player";
		
		[Header("Falling Hazard")]
		[SerializeField]
		private float damageDelay = 0.1f;
		[SerializeField]
		private float fallSpeed = SLOW_GRAVITY;
		[SerializeField]
		private float maxReactDistance = 3f;
		[Space]
		[SerializeField]
		private Vector2 sizeAdd;
		[SerializeField]
		private Vector2 offsetAdd;

		/// <summary>
		/// The player that triggered the fall. When it is null, the hazard itself is credited as
		/// the attacker.
		/// </summary>
		private Actor activator;
		private float timer;
		private BoxCollider2D boxCollider;

		#region Monobehaviors
		protected override void AwakeSetup() {
			base.AwakeSetup();
		}

		protected override void StartSetup() {
			CacheComponents();
			// Size and Offset fall back to zero when this component is missing.
			boxCollider = GetComponent<BoxCollider2D>();
			InitializeDamageInfo();
			InitializeAttackData();
		}
		#endregion Monobehaviors
		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.Idle, new State_Idle());
			FSM.AddState(ActionType.DropIn, new State_HazardDropIn(this, fallSpeed));
		}

		#region Broadcasting
		protected override void Enable() {
			base.Enable();

			EventManager.AddGlobalListener<CameraShakeEvent>(HandleCameraShakeEvent);
		}

		protected override void Disable() {
			base.Disable();

			EventManager.RemoveGlobalListener<CameraShakeEvent>(HandleCameraShakeEvent);
		}
		#endregion Broadcasting
		public override void m_Update(float deltaTime) {
			if (!isActiveAndEnabled)
				return;

			base.m_Update(deltaTime);

			if (IsInState(ActionType.EntranceQueue))
				return;

			// Time only accumulates after entry and while grounded, so the delay starts at
			// landing, not at activation.
			if (HasEnteredStage && IsGrounded) {
				if (timer >= damageDelay)
					SplashDamage();
				else
					timer += deltaTime;
			}
		}

		private void SplashDamage() {
			// With a negative ground level, the effects and damage are skipped and the hazard just
			// deactivates.
			if (m_CurrentGroundLevel >= 0) {
				EmitSplashSmokeFX(Position);
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Shockwave, Position, SHOCKWAVE_PARTICLE_COUNT);

				// The box is centred on Position plus Offset with no rotation, and it only checks
				// the Character layer mask.
				Collider2D[] colliders = Physics2D.OverlapBoxAll(Position + Offset, Size, 0, Masks.Character);
				for (int i = 0; i < colliders.Length; i++) {
					Entity entity = EntityManager.GetEntityByCollider(colliders[i]);
					if (!entity || !(entity is Prop))
						continue;

					// Shadow enemies in a vulnerable state switch to ShadowDodge and take no
					// damage.
					if (entity.IsShadowEnemy() && (entity as Actor).IsInVulnerableState()) { // can dodge if shadow
						(entity as Actor).ChangeState(ActionType.ShadowDodge);
					} else {
						Prop prop = entity as Prop;
						prop.Hit(new DamageInfo(activator == null ? this : activator, prop, AttackPower, DamageType.Standard, isKnockdown: true));
					}
				}

				PlayHitSound();
			}

			// Deactivating the object makes the isActiveAndEnabled guard in m_Update stop any
			// further splash.
			m_Avatar.enabled = false;
			gameObject.SetActive(false);
			activator = null;
		}

		#region Smoke
		private void EmitSplashSmokeFX(Vector2 pos) {
			EmitParticle(SmokePlume, pos - Vector2.right * 0.5f);
			EmitParticle(SmokePlume, pos + Vector2.right * 0.5f);

			// Zeroing y spreads these six plumes along a horizontal line, with x anywhere from
			// -0.5 to 0.5 around pos.
			for (int i = 0; i < 6; i++) {
				Vector2 randomCircle = insideUnitCircle * 0.5f;
				randomCircle.y = 0;
				EmitParticle(SmokePlume, pos + randomCircle);
			}
		}

		private void EmitParticle(ParticleType type, Vector2 pos, int count = 1) =>
			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(type, pos, count);
		#endregion Smoke

		/// <summary>
		/// Returning true for every entity here and in ShouldBypassScan leaves SplashDamage as the
		/// only way this hazard deals damage.
		/// </summary>
		internal override bool ShouldDamageIgnore(Entity e, Entity.AttackDirection attackDir) =>
			true;

		protected override bool ShouldBypassScan(Entity e, Entity.AttackDirection attackDir) =>
			true;

		#region Collisions
		private void OnTriggerEnter2D(Collider2D other) {
			if (other.CompareTag(PLAYER_TAG)) {
				Actor actor = EntityManager.GetActorByCollider(other);
				if (actor)
					activator = actor;

				Activate();
			}
		}

		private void Activate() {
			// The HasEnteredStage guard turns repeated triggers or shakes into no-ops once the
			// fall has begun.
			if (HasEnteredStage)
				return;

			boxCollider.enabled = false;
			EnterStage(EnterStageType.DropIn);

			PlayFallBeginSound();
		}
		#endregion Collisions

		private void PlayFallBeginSound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Crumbling, Position);
		}

		private void PlayHitSound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(RockSmash, Position);
		}

		private void HandleCameraShakeEvent(CameraShakeEvent e) {
			if (!IsInView)
				return;

			// Only the horizontal gap is compared. With maxReactDistance 3, a shake 2.5 units away
			// in x triggers the fall whatever the vertical distance.
			if (Mathf.Abs((Position - e.Source).x) <= maxReactDistance) {
				Activate();
			}
		}

		private Vector2 Size => (boxCollider ? boxCollider.size : Vector2.zero) + sizeAdd;
		private Vector2 Offset => (boxCollider ? boxCollider.offset : Vector2.zero) + offsetAdd;

		protected override float ShadowInterpolator => 0.1f;

		public override bool IsCapableOfBeingThrown() =>
			false;


		#region Debugging
		private void OnDrawGizmos() {
			// The collider is fetched again because gizmos can be drawn before StartSetup has
			// cached it.
			boxCollider = GetComponent<BoxCollider2D>();
			if (!boxCollider)
				return;

			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(transform.position + new Vector3(Offset.x, Offset.y, 0), Size);
		}
		#endregion Debugging
	}
}
