/*
 * Periodically drops a pooled hazard at one of several fixed spawn points while it sits at or left
 * of the camera's x position. StartSetup instantiates its own copy of the pool prefab and starts a
 * nine-second timer. m_Update counts that timer down and, once it goes negative, resets it and
 * starts FireRoutine. The routine places a pooled actor, plays a boom, waits one second and then
 * activates it in its DropIn state. Hit does nothing, and the spawner cannot be thrown or hurt by
 * lunges, slides, ground pounds or specials.
 */
using UnityEngine;
using Briralio.AI;

using System.Collections;
using System.Collections.Generic;

namespace Briralio {
	public class PoolSpawner : Actor {
		#region Private Fields
		[Header("Pool Spawner")]
		[SerializeField]
		ActorPool hazardPoolPrefab = default;
		[Space]
		[SerializeField]
		Vector2[] spawnPoints = default;

		ActorPool hazardPool;
		float timer;

		const float MIN_DELAY = 9f;
		#endregion

		#region Start/Destroy

		protected override void AwakeSetup() {
			base.AwakeSetup();
		}

		protected override void StartSetup() {
			base.StartSetup();

			hazardPool = Instantiate(hazardPoolPrefab);
			EnterStage(EnterStageType.Appear);

			timer = MIN_DELAY;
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
			// Spawners right of the camera skip even the base update, so timing only runs once the
			// camera reaches them.
			if(Position.x > GameCamera.Position.x) {
				return;
			}

			base.m_Update(deltaTime);

			if(timer >= 0f) {
				timer -= deltaTime;
			}
			else {
				// The next delay is between 9 and 10 seconds.
				timer = MIN_DELAY + Random.value;
				StartCoroutine(FireRoutine());
			}
		}

		#endregion

		public override void Hit(DamageInfo damageInfo) {
			// OH NO
		}

		IEnumerator FireRoutine() {
			// Random position
			Actor bullet = hazardPool.GetPooledComponent(0);

			// If the pool hands out nothing, nothing fires and the timer keeps its new value.
			if (!bullet) yield break;

			Vector2 spawnPos = spawnPoints.SelectRandomElement();
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Boom, spawnPos, 1f, 0.5f);
			bullet.transform.position = spawnPos;

			float targetTime = Time.time + 1f;
			while(Time.time < targetTime) {
				// The timer is reset every frame of the one-second warning, so the next delay
				// counts from the launch.
				timer = MIN_DELAY + Random.value;
				yield return null;
			}

			// Target point acquired, Launch!
			bullet.ChangeState(ActionType.DropIn);
			bullet.gameObject.SetActive(true);
		}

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

		protected override void DrawGizmos() {
			base.DrawGizmos();

			Gizmos.color = Color.red;
			// Marks each spawn point in the editor.
			foreach(Vector2 pos in spawnPoints) {
				Gizmos.DrawWireSphere(pos, 0.2f);
			}
		}
	}//end PoolSpawner
}//end namespace
