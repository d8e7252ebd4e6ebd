/*
 * Shield-bearing boss NPC that registers the standard NPC state set plus Block and guards against
 * frontal lunges. A lunge is rejected while it faces the attacker unless it is confused, stunned,
 * lunging or sprinting. A rejected lunge puts it in Block with a shield FX and sound.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio
{
    /// <summary>
    /// A red squirrel boss - similar to a standard NPC but armed with a shield.
    /// </summary>
    public class RedSquirrel : NPC
    {
        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(true, false));

            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Idle, new State_NPCIdle());
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_NPCAttack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            FSM.AddState(ActionType.Approach, new State_Approach(this));
            FSM.AddState(ActionType.KnockedDown, new State_BossKnockedDown(this));
            FSM.AddState(ActionType.Pursue, new State_Pursue(0));
            FSM.AddState(ActionType.Jump, new State_GroundPoundJump());
            FSM.AddState(ActionType.Queueing, new State_Queueing());
            // Dodge chance is 0.1 per difficulty tier.
            FSM.AddState(ActionType.JumpBack, new State_NPCDodge(0.1f * difficultyTier, 1f));
            FSM.AddState(ActionType.JumpForward, new State_NPCJump(1f, AttackDirection.Front, 1f));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));
            FSM.AddState(ActionType.Block, new State_Block());
        }

        public override bool IsVulnerableToLungeBy(Actor attacker)
        {
            // Unlike the grey squirrel, facing the attacker is what protects it; a lunge from
            // behind always lands.
            bool isVulnerable = !IsFacing(attacker.Position) || IsInState(ActionType.Confused) || IsInState(ActionType.Stunned)
                || IsInState(ActionType.Lunge) || IsInState(ActionType.Sprint);

            if (!isVulnerable)
                CommenceShieldBonkFX(attacker.GraphicPosition);

            return isVulnerable;
        }

        private void CommenceShieldBonkFX(Vector2 attackerPos)
        {
            // The FX spawns halfway between the attacker's graphic and a point half this
            // squirrel's height above its own graphic position.
            ChangeState(ActionType.Block);

            // emit a "shield block" FX - displayed between the attacker and the defender
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.PointyDefense, 
                ((attackerPos + (GraphicPosition + Vector2.up * GetHalfHeight())) * 0.5f), 3, false);

            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.ShieldBonk, Position, 1f, 1f);
        }
    }
}
