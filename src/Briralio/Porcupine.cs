/*
 * Spiked Grunt variant whose vulnerability checks punish attacks from the wrong angle. A rejected
 * lunge or slide, and every ground pound, plays spike effects and hits the attacker back with the
 * porcupine's own damage amount. It registers the standard NPC state set with a boss knockdown
 * state and a low, difficulty-scaled dodge chance.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio
{
    /// <summary>
    /// A spiky enemy Avatar extended off the Grunt class.
    /// </summary>
    public class Porcupine : Grunt
    {
        public Porcupine()
        {
            
        }

        protected override void AwakeSetup()
        {
            base.AwakeSetup();
        }

        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(true, false));

            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Idle, new State_NPCIdle());
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_NPCAttack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            FSM.AddState(ActionType.Approach, new State_Approach(this));
            FSM.AddState(ActionType.Jump, new State_GroundPoundJump());
            FSM.AddState(ActionType.KnockedDown, new State_BossKnockedDown(this));
            FSM.AddState(ActionType.Pursue, new State_Pursue(0f));
            FSM.AddState(ActionType.Queueing, new State_Queueing());
            // Dodge chance is 0.1 per difficulty tier, so tier 3 gives 0.3.
            FSM.AddState(ActionType.JumpBack, new State_NPCDodge(0.1f * difficultyTier, 1f));
            FSM.AddState(ActionType.JumpForward, new State_NPCJump(1f, AttackDirection.Front, 1f));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));
        }

        public override void m_Update(float deltaTime)
        {
            // Inactive or disabled porcupines skip the whole update, base logic included.
            if (!isActiveAndEnabled)
                return;

            base.m_Update(deltaTime);
        }


        public override bool IsVulnerableToLungeBy(Actor attacker)
        {
            // A lunge lands only from the front, and not while the porcupine is lunging itself.
            bool isVulnerable = IsFacing(attacker.Position) && !IsInState(ActionType.Lunge);

            if (isVulnerable)
                return isVulnerable;

            HitSpikeyEffects(attacker);
            attacker.Hit(new DamageInfo(damageInfo.hit as Porcupine, this, damageInfo.damage, DamageType.Standard, true));
            return isVulnerable;
        }

        public override bool IsVulnerableToSlideBy(Actor attacker)
        {
            // Slides need only the facing check.
            bool isVulnerable = IsFacing(attacker.Position);

            if (isVulnerable)
                return isVulnerable;

            HitSpikeyEffects(attacker);
            attacker.Hit(new DamageInfo(damageInfo.hit as Porcupine, this, damageInfo.damage, DamageType.Standard, true));
            return isVulnerable;
        }

        public override bool IsVulnerableToGroundPoundBy(Actor attacker)
        {
            // Ground pounds never land; the attacker is spiked every time.
            HitSpikeyEffects(attacker);

            attacker.Hit(new DamageInfo(damageInfo.hit as Porcupine, this, damageInfo.damage, DamageType.Standard, true));

            return false;
        }
    }
}
