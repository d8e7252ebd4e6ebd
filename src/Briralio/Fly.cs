/*
 * An NPC summon that flies about and spawns a pickup each time it is hit. leaveTimer counts down
 * from FLY_DURATION only after the fly has entered the stage. It is reset on every accepted hit,
 * on revive and on disable, and internal code can read it through LeaveTimer. ToFlyAway sets
 * isExiting, after which m_Update bypasses NPC.m_Update and IsAlive reports false.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio {
	public sealed class Fly : NPC {
		private const float FLY_DURATION = 9f;

		[Header("Fly")]
		[SerializeField]
		private float flyAwaySpeed = 6f;
		[SerializeField]
		private Pickup pickupPrefab;

		private float leaveTimer = FLY_DURATION;
		private bool isExiting;

		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
			FSM.AddState(ActionType.Idle, new State_Fly(this));
			FSM.AddState(ActionType.Lunge, new State_Lunge(this));
			FSM.AddState(ActionType.KnockedDown, new State_KnockedDown(this));
			FSM.AddState(ActionType.FlyAway, new State_FlyAway(flyAwaySpeed));
			FSM.AddState(ActionType.JumpForward, new State_NPCJump(1, Entity.AttackDirection.Front));
			FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));
			FSM.AddState(ActionType.Circle, new State_Circle());
		}

		protected override void Disable() {
			base.Disable();
			ResetLeaveTimer();
		}

		public override void m_Update(float deltaTime) {
			if (!isActiveAndEnabled)
				return;

			// While exiting, only the entity and actor updates run, not the full NPC update.
			if (isExiting) {
				UpdateEntity(deltaTime);
				UpdateActor(deltaTime);
			} else {
				base.m_Update(deltaTime);
			}

			if (HasEnteredStage)
				leaveTimer -= deltaTime; // don't count the time before the summon has entered the scene
		}

		public override void Hit(DamageInfo damageInfo) {
			// Hits are ignored when the fly is dead, already knocked down, or not vulnerable to
			// the damage type.
			if (Health <= 0 || IsInState(ActionType.KnockedDown) || !IsVulnerableToDamageType(damageInfo.type))
				return;

			ResetLeaveTimer();
			FSM.NotifyEvent(FSMEventType.Hit);

			lastAttacker = damageInfo.attacker;

			// Each accepted hit removes exactly 1 health, whatever the damage amount.
			DepleteHealth(1);

			Knockdown();

			// The pickup spawns at the fly, is flipped toward the attacker when there is one, and
			// is given the fly's current Y offset as a jump offset so it springs from the fly's
			// height.
			Pickup pickup = Instantiate(pickupPrefab, transform.position, Quaternion.identity);
			if (damageInfo.attacker)
				pickup.UpdateSpriteFlip(damageInfo.attacker.Position.x - Position.x);
			pickup.EnterStage(EnterStageType.SpringForth);
			pickup.AddOffset(OffsetType.Jump, GetYOffset());

			UpdateSpriteFlip(damageInfo.GetAttackSource().x - Position.x);

			PlayHitSound(damageInfo.hitSound, true);
			FireHitEvent(damageInfo);

			FireOnHit(damageInfo.isKnockdown);
		}

		internal override void Revive() {
			ResetLeaveTimer();
			base.Revive();
		}

		private void ToPursue() {
			PlayFlySound();
			ChangeState(ActionType.Pursue);
		}

		private void ToFlyAway() {
			PlayFlyAwaySound();
			isExiting = true;
			ChangeState(ActionType.FlyAway);
		}

		private void PlayFlySound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.FlyFly, Position);
		}

		private void PlayFlyAwaySound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.FlyFlyAway, Position);
		}

		private void ResetLeaveTimer() =>
			leaveTimer = FLY_DURATION;

		public override bool IsCapableOfBeingThrown() =>
			false;

		#region Property
		/// <summary>
		/// Reports false while the fly is exiting, even if base health checks would pass.
		/// </summary>
		public override bool IsAlive {
			get {
				return !isExiting
					&& base.IsAlive;
			}
		}

		internal float LeaveTimer => leaveTimer;

		/// <summary>
		/// Lets internal code set or clear the exiting flag that m_Update and IsAlive read.
		/// </summary>
		internal void UpdateExitingStatus(bool value) =>
			isExiting = value;
		#endregion Property

		#region Debugging
		protected override void DrawGizmos() {
			base.DrawGizmos();
		}
		#endregion Debugging
	}
}
