/*
 * An NPC variant of the knocked-down state that swaps in its own Supine and Getup sub-states while
 * keeping the shared Dying one. Supine lies for a fixed 0.75 seconds with landing effects, then
 * picks Dying or Getup by health. Getup runs the base half-second countdown, and after a
 * health-scaled delay it jumps back from an airborne target within one unit. When the countdown
 * ends it tries to attack, jump back or sprint through InterruptTransition before reverting to the
 * default state.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
    public class State_NPCKnockedDown : State_KnockedDown
    {
        /// <summary>
        /// The base parameterless constructor runs first and leaves subFSM unset, so this one
        /// builds the sub-machine; InitSubFSM here hides the base's private method rather than
        /// overriding it.
        /// </summary>
        public State_NPCKnockedDown(Actor a)
        {
            subFSM = new StateMachine<KnockDownState, Actor>(a);
            InitSubFSM();
        }

        private void InitSubFSM()
        {
            subFSM.AddState(KnockDownState.Supine, new NPCKnockDown_Supine());
            subFSM.AddState(KnockDownState.Getup, new NPCKnockDown_Getup());
            subFSM.AddState(KnockDownState.Dying, new KnockDown_Dying());
        }
    }

    internal class NPCKnockDown_Supine : State<KnockDownState, Actor>
    {
        private float getupTimer;

        private const float KNOCKDOWN_RELAX_TIME = 0.75f;

        public override void Enter(Actor owner)
        {
            // Effects run before the move direction is cleared; unlike the base Supine there is no
            // bounce for a bracing actor, no rumble, and one relax time for every actor.
            if ((bool)owner.m_Avatar)
            {
                if (owner.m_Avatar.enabled)
                {
                    LandingFX(owner);
                }
                else
                {
                    owner.m_Avatar.enabled = true;
                }
            }

            owner.UpdateDesiredMoveDirection(Vector2.zero);
            getupTimer = KNOCKDOWN_RELAX_TIME;
            owner.FireOnSupineEvent();
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            if (getupTimer <= 0f)
            {
                if (owner.Health <= 0)
                {
                    fsm.ChangeState(KnockDownState.Dying);
                }
                else
                {
                    fsm.ChangeState(KnockDownState.Getup);
                }
            }
            else
            {
                getupTimer -= deltaTime;
            }
        }

        public override void Exit(Actor owner)
        {
            owner.FireOnSupineEvent(false);
        }

        private void LandingFX(Actor owner)
        {
            if (!(owner is Heftable))
            {
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, owner.Position);
            }
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GroundFlop, owner.Position);
            owner.ShakeCamera(owner.Weight);
        }
    }

    internal class NPCKnockDown_Getup : KnockDown_Getup
    {
        private float defenseTimer;

        private const float LOW_HP_RELAX_ADDITION = 0.25f;

        private const float SUPINE_GROUNDPOUND_RANGE = 1f;

        private const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;

        public override void Enter(Actor owner)
        {
            base.Enter(owner);
            // e.g. Health01 0.6 gives 0.25 × 0.4 = 0.1 seconds before jump-back checks start; at
            // full health they start on the next frame.
            defenseTimer = 0.25f * (1f - owner.Health01);
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            // The defense check runs only in frames after the delay has reached zero. The getup
            // countdown runs alongside it and is skipped only in a frame that jumps back.
            if (defenseTimer > 0f)
            {
                defenseTimer -= deltaTime;
            }
            else if (IsGroundPoundDefenseValid(owner))
            {
                owner.ChangeState(ActionType.JumpBack);
                return;
            }
            if (getupTimer <= 0f)
            {
                if (!InterruptTransition(owner))
                {
                    owner.RevertToDefaultState();
                }
            }
            else
            {
                getupTimer -= deltaTime;
            }
        }

        private bool IsGroundPoundDefenseValid(Actor owner)
        {
            if (owner is Porcupine)
            {
                return false;
            }
            NPC nPC = owner as NPC;
            if ((bool)nPC && !nPC.Target)
            {
                nPC.LocateTarget();
            }
            return (bool)nPC && nPC.IsAlive && !nPC.IsConfused() && (bool)nPC.Target && !nPC.Target.IsGrounded && nPC.Target.IsNear(owner, SUPINE_GROUNDPOUND_RANGE);
        }

        private bool InterruptTransition(Actor owner)
        {
            NPC nPC = owner as NPC;
            if (!nPC)
            {
                return false;
            }
            // Dead, confused or not-yet-on-stage NPCs just revert. Otherwise each call adds 0.25
            // to both confidence and sprint desire before the checks below read them.
            if (!nPC.HasEnteredStage || !nPC.IsAlive || nPC.IsConfused())
            {
                return false;
            }
            nPC.AccumulateConfidence(0.25f);
            nPC.AccumulateSprintDesire(0.25f);
            // With no target, one is located and swapped in; if Target is still empty the NPC
            // reverts to default.
            if (!nPC.Target)
            {
                Actor actor = nPC.LocateTarget();
                if ((bool)actor)
                {
                    nPC.SwapTarget(actor);
                }
                if (!nPC.Target)
                {
                    return false;
                }
            }
            // Inside attack range, a confident NPC turns toward the target and attacks, first
            // jumping to the target's height when it is grounded and the target is not. Otherwise
            // it jumps back from an airborne target, and a grounded target falls through to the
            // sprint check.
            if (nPC.IsNear(nPC.Target, nPC.GetAttackRange(nPC.Target)))
            {
                if (nPC.HasRequiredConfidence())
                {
                    nPC.UpdateSpriteFlip(nPC.Target.Position.x - nPC.Position.x);
                    if (owner.IsGrounded && !nPC.Target.IsGrounded)
                    {
                        nPC.ForceJump(nPC.Target.GetYOffset());
                    }
                    nPC.Attack(true);
                    return true;
                }
                if (!nPC.Target.IsGrounded)
                {
                    nPC.ChangeState(ActionType.JumpBack);
                    return true;
                }
            }
            if (!nPC.IsInView || nPC.HasRequiredSprintBuildup())
            {
                // The front scan with multiplier 10 writes its hit into damageInfo.hit, and it
                // only runs when the horizontal gap exceeds MinSprintDistance.
                if (!nPC.IsOnDesiredSide(nPC.Target, nPC.attackSide) || (Mathf.Abs(nPC.Target.Position.x - nPC.Position.x) > nPC.MinSprintDistance && nPC.FrontScanTarget(out nPC.damageInfo.hit, MAX_SPRINT_RANGE_MULTIPLIER)))
                {
                    nPC.ChangeState(ActionType.Sprint);
                    return true;
                }
            }
            return false;
        }
    }
}
