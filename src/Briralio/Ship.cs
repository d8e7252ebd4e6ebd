/*
 * Stationary hazard that cannot be hit and fires pooled cannonballs at players. m_Update counts a
 * timer down and calls Fire whenever it is negative. Fire picks a target (a random local player,
 * else the first living one, else a random point in view), plays muzzle effects, and places a
 * pooled actor there with a danger reticle. FireRoutine holds the cannonball for one second,
 * resetting the timer to 7–8 seconds every frame, and then activates it in DropIn. The timer is
 * only reset inside FireRoutine.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio {
	public sealed class Ship : Actor {
		#region Private Fields
		[Header("Ship")]
		[SerializeField]
		ActorPool hazardPoolPrefab = default;
		[SerializeField]
		ParticleSystem fireParticle = default;

		ActorPool hazardPool;
		float lastXSign;
		float timer;
		
		const float MIN_FIRE_DURATION = 7f;
		#endregion

		#region Start/Destroy

		protected override void AwakeSetup() {
			base.AwakeSetup();
		}

		protected override void StartSetup() {
			base.StartSetup();

			hazardPool = Instantiate(hazardPoolPrefab);
			EnterStage(EnterStageType.Appear);

			timer = MIN_FIRE_DURATION;
		}

		protected override void SetupUniqueFSMStates() {
			base.SetupUniqueFSMStates();
		}

		protected override void Disable() {
			base.Disable();
		}

		#endregion

		#region Update

		public override void m_Update(float deltaTime) {
			base.m_Update(deltaTime);

			if(timer >= 0f) {
				timer -= deltaTime;
				return;
			}
			Fire();
		}

		#endregion

		#region Controls
		public override void Hit(DamageInfo damageInfo) {
			// HA HA NO
		}

		Vector2 GetRandomPlayerPosition() {

			// With no local players, a point in view is used instead.
			if(PlayerManager.LocalPlayerCount <= 0) {
				return GetTargetPointInView();
			}

			PlayerInfo randomInfo = PlayerManager.Players.SelectRandomElement();
			Player player = randomInfo.m_Player;
			// If the random pick is missing or dead, the first living player in the list is used.
			// If there is none, a point in view is used.
			if(!player || !player.IsAlive) {
				// Brute force find the first living player
				player = null;
				for(int i = 0; i < PlayerManager.LocalPlayerCount; ++i) {
					if(!PlayerManager.Players[i].m_Player || !PlayerManager.Players[i].m_Player.IsAlive) {
						continue;
					}

					player = PlayerManager.Players[i].m_Player;
					break;
				}
			}

			return player ? player.Position : GetTargetPointInView();
		}

		Vector2 GetTargetPointInView() {
			Camera cam = GameCamera.m_Camera;

			// Don't tread to close to the same X position as the previous model
			Vector3 padding = new Vector2(Random.Range(0.2f, 0.8f), Mathf.Min(Random.Range(0.35f, 0.65f), 0.75f));
			// Alternates screen halves. A left pick after a left shot is mirrored, so 0.3 becomes
			// 0.7, and a right pick after a right shot is shifted by 0.5, so 0.7 becomes 0.2.
			if(padding.x < 0.5f) {
				if(lastXSign < 0f) {
					// Copying sign, flip
					padding.x = 1f - padding.x;
				}
			} else if(lastXSign >= 0.5f) {
				// Copying sign, flip
				padding.x -= 0.5f;
			}

			lastXSign = (padding.x) < 0.5f ? -1 : 1;

			Vector2 targetPoint = cam.ViewportToWorldPoint(padding);
			// y is replaced by the stage ground height at that x, lowered by 0.5, plus a random
			// offset from -1.5 up to the inherited JUMP_DELTA_TIME_MULTIPLIER.
			float yBound = StageManager.GetYPositionFromX(targetPoint.x) - 0.5f;

			targetPoint.y = yBound + Random.Range(-1.5f, JUMP_DELTA_TIME_MULTIPLIER);
			return new Vector2(targetPoint.x, targetPoint.y);
		}

		internal void Fire() {
			Fire(GetRandomPlayerPosition());
		}

		internal void Fire(Vector2 pos, int skipIndex = 0) {
			if(fireParticle) {
				fireParticle.Play();
			}
			PlayFireSFX();

			// Stops any running tween and resets the scale before punching, so repeated shots
			// start from normal size.
			iTween.Stop(gameObject);
			transform.localScale = Vector3.one;
			iTween.PunchScale(gameObject, Vector3.one * 0.5f, 0.3f);

			// skipIndex is passed straight to the pool, and the parameterless Fire uses 0.
			Actor bullet = hazardPool.GetPooledComponent(skipIndex);

			if (!bullet) return;

			bullet.transform.position = pos;
			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.DangerReticle, bullet.Position, 1, false);
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.IncomingBoom, bullet.Position);

			StartCoroutine(FireRoutine(bullet));
		}

		System.Collections.IEnumerator FireRoutine(Actor cannonball) {
			if (!cannonball) yield break;

			float targetTime = Time.time + 1f;
			while(Time.time < targetTime) {
				// Repeated every frame so the next shot is timed from the launch.
				timer = GetMinFireDelay();
				yield return null;
			}

			// Target point acquired, Launch!
			cannonball.ChangeState(ActionType.DropIn);
			cannonball.gameObject.SetActive(true);
		}

		void PlayFireSFX() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Boom, Position, 0.5f, 1f);
		}

		float GetMinFireDelay() {
			return MIN_FIRE_DURATION + Random.value;
		}

		#endregion

		#region Getters
		public override bool IsCapableOfBeingThrown() {
			return false;
		}

		public override bool IsVulnerableToLungeBy(Actor attacker) {
			return false;
		}

		public override bool IsVulnerableToSlideBy(Actor attacker) {
			return false;
		}

		public override bool IsVulnerableToGroundPoundBy(Actor attacker) {
			return false;
		}

		public override bool IsVulnerableToSpecials() {
			return false;
		}
		#endregion

		protected override void DrawGizmos() {
			base.DrawGizmos();
		}
	}//end Ship
}//end namespace
