/*
 * Final-boss NPC that registers a large FSM state set, including ground slams, a hammer spin and a
 * pickup beeline, under a GlobalState_GreySquirrel. Each hit speeds it up as health drops. The
 * killing blow queues a FinalBossDefeatedEvent and slows global time until Death or Destroy
 * removes the timescale mod. Lunges and slides it isn't vulnerable to become a tail-whip counter
 * that puts it in Block_Behind and hits the attacker back.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio
{
    /// <summary>
    /// The final boss of the game.
    /// </summary>
    public class GreySquirrel : NPC
    {
        [Header("Grey Squirrel")]
        [SerializeField]
        private Actor[] fallingDebris;

        [SerializeField]
        private Actor[] shockwaveTrails;

        private const float HESITATE_DURATION = 0.1f;
        private const float COUNTER_CHANCE_01 = 1f;
        private const float LOW_HP_SPEED_BOOST = 0.3f;
        private const float FINAL_BLOW_SLOWMO_MULTIPLIER = 0.25f;

        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Block, new State_Block());
            FSM.AddState(ActionType.Block_Behind, new State_Block());
            FSM.AddState(ActionType.Idle, new State_NPCIdle());
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_NPCAttack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            FSM.AddState(ActionType.Avoid, new State_Avoid(0.5f, 1f));
            FSM.AddState(ActionType.Approach, new State_CautiousApproach(this, 0.25f, HESITATE_DURATION));
            FSM.AddState(ActionType.KnockedDown, new State_GreySquirrelKnockedDown(this));
            FSM.AddState(ActionType.Pursue, new State_Pursue(0f));
            FSM.AddState(ActionType.Queueing, new State_Queueing());
            FSM.AddState(ActionType.Jump, new State_GroundPoundJump());
            FSM.AddState(ActionType.JumpBack, new State_NPCSmartDodge(1f, 1f, 1f));
            FSM.AddState(ActionType.JumpForward, new State_NPCJump(1f, AttackDirection.Front, 1f));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(HESITATE_DURATION));
            // The debris and trail arrays set in the inspector are handed to the two slam states.
            FSM.AddState(ActionType.GroundSlam, new State_GroundSlam(this, fallingDebris));
            FSM.AddState(ActionType.GroundSlam_Trail, new State_GroundSlamTrail(this, shockwaveTrails));
            FSM.AddState(ActionType.SpecialFungiBeeline, new State_Beeline<SpecialPickup>());
            FSM.AddState(ActionType.Hammernado, new State_Hammernado(this));
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(false, true));

            FSM.SetGlobalState(new GlobalState_GreySquirrel());
        }

        public override void Hit(DamageInfo damageInfo)
        {
            // Hits on an already defeated boss are ignored, so the defeat event and slow motion
            // can't be triggered again here.
            if (Health <= 0)
                return;

            base.Hit(damageInfo);

            // The multiplier is 1 plus 0.3 times the fraction of health lost: 1.0 at full health,
            // 1.15 at half and 1.3 at zero.
            AddSpeedModifier(this, 1f + LOW_HP_SPEED_BOOST * (1f - Health01));

            // Health reaching zero on this hit marks the final blow.
            if (Health <= 0)
            {
                EventManager.QueueGlobalEvent(new FinalBossDefeatedEvent(this, 0f));
                ServiceLocator<TimescaleProvider>.GetService().AddTimescaleMod(this, FINAL_BLOW_SLOWMO_MULTIPLIER);
            }
        }

        internal override void Death()
        {
            base.Death();
            // The timescale mod is removed on both death and destroy, so slow motion ends with the
            // boss either way.
            ServiceLocator<TimescaleProvider>.GetService().RemoveTimescaleMod(this);
        }

        protected override void Destroy()
        {
            base.Destroy();
            ServiceLocator<TimescaleProvider>.GetService().RemoveTimescaleMod(this);
        }

        public override bool IsVulnerableToLungeBy(Actor attacker)
        {
            // It is vulnerable only when facing the attacker or in the Confused, Stunned, Beaten
            // or Sprint state; any other lunge triggers the counter.
            bool isVulnerable = IsFacing(attacker.Position) || IsInState(ActionType.Confused)
                || IsInState(ActionType.Stunned) || IsInState(ActionType.Beaten) || IsInState(ActionType.Sprint);

            if (!isVulnerable)
                CommenceTailWhipFX(attacker);

            return isVulnerable;
        }

        public override bool IsVulnerableToSlideBy(Actor attacker)
        {
            // Same as the lunge check, plus the Hammernado state.
            bool isVulnerable = IsFacing(attacker.Position) || IsInState(ActionType.Hammernado) || IsInState(ActionType.Confused)
                || IsInState(ActionType.Stunned) || IsInState(ActionType.Beaten) || IsInState(ActionType.Sprint);

            if (!isVulnerable)
                CommenceTailWhipFX(attacker);

            return isVulnerable;
        }

        private void CommenceTailWhipFX(Actor attacker)
        {
            ChangeState(ActionType.Block_Behind);

            // The counter hits the attacker with the damage amount stored in this boss's own
            // damageInfo. The FX spawns halfway between the attacker's graphic and a point half
            // this boss's height above its own graphic position.
            attacker.Hit(new DamageInfo(damageInfo.hit as GreySquirrel, this, damageInfo.damage, DamageType.Standard, true));

            // emit a "tail whip" FX
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.PointyDefense, (attacker.GraphicPosition + (GraphicPosition + Vector2.up * GetHalfHeight())) * 0.5f, 
                3, false);

            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Whip, Position, 1f, 1f);
        }

        internal override float GetAttackRange(AttackDirection dir, float distMultiplier = 1)
        {
            // Attack range is halved while lunging.
            if (IsInState(ActionType.Lunge))
                return base.GetAttackRange(dir, distMultiplier) * 0.5f;

            return base.GetAttackRange(dir, distMultiplier);
        }

        public override float GetWidth()
        {
            // Reported width is halved during Hammernado.
            if (IsInState(ActionType.Hammernado))
                return base.GetWidth() * 0.5f;

            return base.GetWidth();
        }
    }
}
