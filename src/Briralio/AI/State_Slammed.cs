/*
 * ActionType states for being hit and for approaching targets. Slammed launches the actor upward
 * and pushes it backward until it lands, then enters KnockedDown. Stunned waits out the actor's
 * stun duration and moves to Beaten after repeated hits. The approach states run a two-step
 * sub-machine, Hesitate then a Go state, where Go steers toward the target's relative position.
 * From there it leaves for Queueing, Circle, Pursue, Avoid or Sprint depending on free attacker
 * sides, obstructions, distance and accumulated sprint desire. Beeline walks toward an entity of a
 * given type, and Chase runs in a fixed direction before its object is deactivated.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_Slammed : State<ActionType, Actor>
	{
		private float stunnedTimer;

		private const float STUN_TIME = 0.5f;

		private const float BASE_JUMP_HEIGHT = 0.5f;

		private const float GRAVITY = -9.8f;

		public override void Enter(Actor owner)
		{
			stunnedTimer = 0.5f;
			owner.Indisposed();
			// Upward speed for a 0.5-unit rise under −9.8 gravity: sqrt(2 × 9.8 × 0.5) ≈ 3.13.
			owner.UpdateJumpVelocity(CalculateJumpVerticalSpeed(0.5f));
			owner.FireOnSlammedEvent();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// The backward push is applied every frame, so it goes on after the stun time is over
			// while the actor is still airborne.
			owner.SetMoveVector(-owner.ForwardDir, owner.lastSlamForce);
			if (stunnedTimer <= 0f)
			{
				// KnockedDown is entered only once the stun time is spent and the actor has
				// landed; an airborne actor stays slammed.
				if (owner.IsGrounded)
				{
					owner.ChangeState(ActionType.KnockedDown);
				}
			}
			else
			{
				stunnedTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
			stunnedTimer = 0f;
			owner.FireOnSlammedEvent(false);
		}

		private float CalculateJumpVerticalSpeed(float targetJumpHeight)
		{
			return Mathf.Sqrt(-2f * GRAVITY * targetJumpHeight);
		}

		public override bool IsAttackBusy => true;

		public override bool IsMoveBusy => true;

		public override bool IsVulnerable => false;
	}
	public class State_Stunned : State<ActionType, Actor>
	{
		private int hitCount;

		private float stunnedTimer;

		private const int BEATEN_COUNT = 4;

		private const int PLAYER_BEATEN_COUNT = 3;

		private const float STUN_DURATION = 0.5f;

		public override void Enter(Actor owner)
		{
			owner.Indisposed();
			// Vertical velocity, movement and attack info are cleared so the stun starts from a
			// standstill.
			stunnedTimer = owner.StunDuration;
			owner.UpdateJumpVelocity(0f);
			owner.ClearMoveVector();
			owner.ResetAttackInfo();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (stunnedTimer <= 0f)
			{
				owner.RevertToDefaultState();
			}
			else
			{
				stunnedTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
		}

		public override void OnEvent(FSMEventType eventId)
		{
			// hitCount is not cleared in Enter, only when the threshold is reached: a player is
			// beaten on the third counted hit, any other actor on the fourth.
			if (eventId == FSMEventType.Hit)
			{
				hitCount++;
				if ((GetOwner().IsPlayer && hitCount >= PLAYER_BEATEN_COUNT) || (!GetOwner().IsPlayer && hitCount >= BEATEN_COUNT))
				{
					hitCount = 0;
					fsm.Owner.ChangeState(ActionType.Beaten);
				}
			}
		}

		public override bool IsAttackBusy => true;

		public override bool IsMoveBusy => true;

		public override bool IsKickable => hitCount >= 4;
	}
	public class State_Approach : State<ActionType, Actor>
	{
		protected StateMachine<ApproachState, Actor> subFSM;

		public State_Approach()
		{
		}

		/// <summary>
		/// The parameterless constructor leaves subFSM unset for derived classes that build their
		/// own.
		/// </summary>
		public State_Approach(Actor a)
		{
			SetupSubFSM(a);
		}

		private void SetupSubFSM(Actor a)
		{
			subFSM = new StateMachine<ApproachState, Actor>(a);
			subFSM.AddState(ApproachState.Hesitate, new Approach_Hesitate());
			subFSM.AddState(ApproachState.Approach, new Approach_Go());
			subFSM.SetDefaultState(ApproachState.Hesitate);
		}

		public override void Enter(Actor owner)
		{
			// Each entry restarts at Hesitate, the default sub-state.
			subFSM.RevertToDefaultState();
			subFSM.Activate();
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			subFSM.m_Update(deltaTime);
		}

		public override void Exit(Actor owner)
		{
			subFSM.Deactivate();
		}
	}

	internal class Approach_Hesitate : State<ApproachState, Actor>
	{
		private float duration;

		private float attackTimer;

		private const float COOLDOWN = 0.5f;

		public Approach_Hesitate(float duration = 0.5f)
		{
			this.duration = duration;
		}

		public override void Enter(Actor owner)
		{
			owner.UpdateDesiredMoveDirection(Vector2.zero);
			NPC nPC = owner as NPC;
			if ((bool)nPC)
			{
				// More confident NPCs hesitate less: duration 0.5 with Confidence01 0.6 gives 0.2
				// seconds, and a non-NPC waits the full duration.
				attackTimer = duration * (1f - nPC.Confidence01);
			}
			else
			{
				attackTimer = duration;
			}
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (attackTimer <= 0f)
			{
				fsm.ChangeState(ApproachState.Approach);
			}
			else
			{
				attackTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
		}
	}

	internal class Approach_Go : State<ApproachState, Actor>
	{
		protected const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;
		protected float time;

		public override void Enter(Actor owner)
		{
			time = 0f;
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			NPC npc = owner as NPC;
			// Without an NPC, a target, or a target in a vulnerable state, the approach ends.
			if (!npc || !npc.Target || !npc.Target.IsInVulnerableState())
			{
				owner.RevertToDefaultState();
				return;
			}
			// When no attacker side is free and this NPC is not already one of the attackers, it
			// queues instead of closing in.
			if (!npc.Target.HasFreeAttackerSide() && !npc.Target.HasAttacker(npc))
			{
				npc.ChangeState(ActionType.Queueing);
				return;
			}
			npc.AcquireTargetRelativePosition();
			Vector2 vector = npc.TargetPosition - npc.Position;
			npc.UpdateDesiredMoveDirection(vector);
			npc.FaceTarget();

			Debug.DrawLine((Vector3)npc.Position, (Vector3)npc.Target.Position, new Color(1.0f, 0.5f, 0.0f));

			// The obstruction probe looks ahead by Velocity3D times time, which grows from zero to
			// at most one, so the lookahead is short just after Enter.
			if (npc.CheckObstruction(time * npc.Velocity3D, Mathf.Max(Time.fixedDeltaTime, deltaTime)))
			{
				npc.ChangeState(ActionType.Circle);
			}
			else if (IsInPursueRange(npc))
			{
				npc.ChangeState(ActionType.Pursue);
			}
			else
			{
				// Sprint desire builds while on the wrong side, or when far enough horizontally
				// and the front scan hits. Reaching the buildup resets confidence, rerolls
				// patience and switches to Sprint.
				if (!npc.IsOnDesiredSide(npc.Target, npc.attackSide) || (Mathf.Abs(npc.Target.Position.x - npc.Position.x) > npc.MinSprintDistance && npc.FrontScanTarget(out npc.damageInfo.hit, 10f)))
				{
					Debug.DrawLine((Vector3)npc.Position, (Vector3)(npc.Position + 2.0f * Vector2.right * (float)npc.attackSide), Color.blue);
					npc.AccumulateSprintDesire(deltaTime);
				}
				if (HasRequiredSprintBuildup(npc))
				{
					npc.ResetConfidence();
					npc.RerollPatienceModifier();
					npc.ChangeState(ActionType.Sprint);
				}
				AccumulateTime(deltaTime);
			}
		}

		public override void Exit(Actor owner)
		{
		}

		protected void AccumulateTime(float deltaTime)
		{
			// Clamped to [0, 1], so the obstruction lookahead never exceeds one unit of time times
			// the velocity.
			time += deltaTime;
			time = Mathf.Clamp01(time);
		}

		protected bool HasRequiredConfidence(NPC npc)
		{
			return npc.HasRequiredConfidence();
		}

		protected bool HasRequiredSprintBuildup(NPC npc)
		{
			return npc.HasRequiredSprintBuildup();
		}

		protected bool IsInPursueRange(NPC npc)
		{
			if (!npc.Target)
			{
				return false;
			}
			// Pursue range is the front attack range with a multiplier of 2.
			return npc.IsNear(npc.Target, npc.GetAttackRange(npc.Target, Entity.AttackDirection.Front, 2f));
		}
	}
	public class State_CautiousApproach : State_Approach
	{
		public State_CautiousApproach(Actor a, float avoidChance01, float hesitateDuration = 0.5f)
		{
			SetupSubFSM(a, avoidChance01, hesitateDuration);
		}

		private void SetupSubFSM(Actor a, float avoidChance01, float hesitateDuration)
		{
			subFSM = new StateMachine<ApproachState, Actor>(a);
			subFSM.AddState(ApproachState.Hesitate, new Approach_Hesitate(hesitateDuration));
			subFSM.AddState(ApproachState.Approach, new CautiousApproach_Go(avoidChance01));
			subFSM.SetDefaultState(ApproachState.Hesitate);
		}
	}

	internal class CautiousApproach_Go : Approach_Go
	{
		private float avoidChance01;

		public CautiousApproach_Go(float avoidChance01)
		{
			this.avoidChance01 = avoidChance01;
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			NPC nPC = owner as NPC;
			if (!nPC)
			{
				owner.RevertToDefaultState();
				return;
			}
			if (!nPC.Target || !nPC.Target.IsInVulnerableState())
			{
				nPC.RevertToDefaultState();
				return;
			}
			if (!nPC.Target.HasFreeAttackerSide() && !nPC.Target.HasAttacker(nPC))
			{
				nPC.ChangeState(ActionType.Queueing);
				return;
			}
			nPC.AcquireTargetRelativePosition();
			Vector2 vector = nPC.TargetPosition - nPC.Position;
			// Vertical steering is replaced by the sine of the target's world y times CloseBuffer
			// instead of the vertical gap; the sqrMagnitude test below uses this changed vector.
			vector.y = Mathf.Sin(nPC.Target.Position.y) * nPC.CloseBuffer;
			nPC.UpdateDesiredMoveDirection(vector);
			nPC.FaceTarget();
			// time is not advanced in this Go state, so the lookahead stays at the zero set in
			// Enter.
			if (nPC.CheckObstruction(time * nPC.Velocity3D, Mathf.Max(Time.fixedDeltaTime, deltaTime)))
			{
				nPC.ChangeState(ActionType.Circle);
			}
			else if (vector.sqrMagnitude <= nPC.QueueDistanceSquared)
			{
				// Within queue distance it pursues if the target is busy or a random roll is at
				// least avoidChance01; with 0.3, a target that is not busy is avoided about 30% of
				// the time.
				if (nPC.Target.IsAttackBusy || nPC.Target.IsMoveBusy || Random.value >= avoidChance01)
				{
					nPC.ChangeState(ActionType.Pursue);
				}
				else
				{
					nPC.ChangeState(ActionType.Avoid);
				}
			}
			else
			{
				// On the desired side, desire builds only when the NPC is far and the scan hits.
				// On the wrong side it builds every frame, twice as fast when the scan also hits.
				if (nPC.IsOnDesiredSide(nPC.Target, nPC.attackSide))
				{
					if (Mathf.Abs(nPC.Target.Position.x - nPC.Position.x) > nPC.MinSprintDistance && nPC.FrontScanTarget(out nPC.damageInfo.hit, 10f))
					{
						nPC.AccumulateSprintDesire(deltaTime);
					}
				}
				else
				{
					nPC.AccumulateSprintDesire(deltaTime);
					if (nPC.FrontScanTarget(out nPC.damageInfo.hit, 10f))
					{
						nPC.AccumulateSprintDesire(deltaTime);
					}
				}
				if (nPC.HasRequiredSprintBuildup())
				{
					nPC.ResetConfidence();
					nPC.RerollPatienceModifier();
					nPC.ChangeState(ActionType.Sprint);
				}
			}
		}
	}

	public class State_MoleApproach : State_CautiousApproach
	{
		public State_MoleApproach(Actor a, float avoidChance01)
			: base(a, avoidChance01, 0.5f)
		{
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Off-screen moles creep instead; on-screen they run the cautious approach
			// sub-machine.
			if (!owner.IsInView)
			{
				owner.ChangeState(ActionType.Creep);
			}
			else
			{
				base.Execute(owner, deltaTime);
			}
		}
	}
	public class State_RogueApproach : State_Approach
	{
		public State_RogueApproach(Actor a)
		{
			SetupSubFSM(a);
		}

		private void SetupSubFSM(Actor a)
		{
			subFSM = new StateMachine<ApproachState, Actor>(a);
			subFSM.AddState(ApproachState.Hesitate, new Approach_Hesitate());
			subFSM.AddState(ApproachState.Approach, new RogueApproach_Go());
			subFSM.SetDefaultState(ApproachState.Hesitate);
		}
	}

	internal class RogueApproach_Go : Approach_Go
	{
		/// <summary>
		/// Spaces circle checks to one every 0.5 seconds; the first check comes half a second after
		/// Enter.
		/// </summary>
		private float circleDelayTimer;

		private const float CIRCLE_CHECK_INTERVALS = 0.5f;

		private const float RAYCAST_DIST = 0.1f;

		public override void Enter(Actor owner)
		{
			circleDelayTimer = 0.5f;
			base.Enter(owner);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			NPC nPC = owner as NPC;
			if (!nPC)
			{
				owner.RevertToDefaultState();
				return;
			}
			if (!nPC.Target || !nPC.Target.IsInVulnerableState())
			{
				nPC.RevertToDefaultState();
				return;
			}
			nPC.AcquireTargetRelativePosition();
			// vector is the gap to the target's actual position and drives facing and the
			// queue-distance circle test; vector2 is the gap to the relative attack position and
			// drives steering.
			Vector2 vector = nPC.Target.Position - nPC.Position;
			Vector2 vector2 = nPC.TargetPosition - nPC.Position;
			nPC.UpdateDesiredMoveDirection(vector2);
			nPC.UpdateSpriteFlip(vector.x);
			if (circleDelayTimer <= 0f)
			{
				circleDelayTimer = 0.5f;
				if (HasCircleConditions(nPC, vector.sqrMagnitude) || nPC.CheckObstruction(time * nPC.Velocity3D, Mathf.Max(Time.fixedDeltaTime, deltaTime)))
				{
					nPC.ChangeState(ActionType.Circle);
					return;
				}
			}
			else
			{
				circleDelayTimer -= deltaTime;
			}
			// Off-screen NPCs always build sprint desire; on-screen ones do so when on the wrong
			// side by sign, or when far and the front scan hits.
			if (!nPC.IsInView || (Mathf.Sign(nPC.Target.Position.x - nPC.Position.x) != nPC.attackSide || (Mathf.Abs(nPC.Target.Position.x - nPC.Position.x) > nPC.MinSprintDistance && nPC.FrontScanTarget(out nPC.damageInfo.hit, 10f))))
			{
				Debug.DrawLine((Vector3)nPC.Position, (Vector3)(nPC.Position + 2.0f * Vector2.right * (float)nPC.attackSide), Color.blue);
				nPC.AccumulateSprintDesire(deltaTime);
			}
			if (nPC.HasRequiredSprintBuildup())
			{
				nPC.ResetConfidence();
				nPC.RerollPatienceModifier();
				nPC.ChangeState(ActionType.Sprint);
			}
			else
			{
				// Without a sprint, the NPC checks for a melee attack and advances the obstruction
				// lookahead time.
				nPC.CheckForMeleeAttack(deltaTime);
				AccumulateTime(deltaTime);
			}
		}

		private bool HasCircleConditions(NPC npc, float targetSqrDist)
		{
			return targetSqrDist <= npc.QueueDistanceSquared;
		}
	}
	public class State_Beeline<T> : State<ActionType, Actor> where T : Entity
	{
		protected Entity pickupTarget;

		public override void Enter(Actor owner)
		{
			// The target is fetched once on entry; if it later goes missing or is disabled, the
			// actor reverts.
			pickupTarget = EntityManager.GetEntity<T>(true);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (!pickupTarget || !pickupTarget.isActiveAndEnabled)
			{
				owner.RevertToDefaultState();
				return;
			}
			Vector2 vector = pickupTarget.Position - owner.Position;
			owner.UpdateDesiredMoveDirection(vector);
			owner.FaceTarget(pickupTarget.Position);
		}

		public override void Exit(Actor owner)
		{
		}
	}
	public class State_Chase : State<ActionType, Actor>
	{
		private Actor target;

		private float timer;

		private Vector2 currentDirection;

		private float duration;

		public State_Chase(float duration)
		{
			this.duration = duration;
		}

		public override void Enter(Actor owner)
		{
			// Idle is set as the default state before any of the reverts below.
			owner.SetDefaultState(ActionType.Idle);
			timer = duration;
			target = EntityManager.GetClosestEntity<Player>(owner, true);
			if ((bool)target)
			{
				// The direction is fixed here, toward the nearest player or toward the camera when
				// none is found, and is not updated during the chase.
				currentDirection = (target.Position - owner.Position).normalized;
			}
			else
			{
				currentDirection = (GameCamera.Position - owner.Position).normalized;
			}
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (!owner.IsInView)
			{
				owner.RevertToDefaultState();
				return;
			}
			owner.UpdateDesiredMoveDirection(currentDirection);
			owner.UpdateSpriteFlip(currentDirection.x);
			if (timer <= 0f)
			{
				owner.RevertToDefaultState();
			}
			else
			{
				timer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
			base.Exit(owner);
			// Any exit, whether by timeout or by leaving the view, deactivates the actor's
			// GameObject.
			owner.gameObject.SetActive(false);
		}
	}
}
