using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Idle state. Makes idle the default state of the actor and
	/// knocks players and NPCs down once they are no longer alive.
	/// </summary>
	public class State_Idle : State<ActionType, Actor>
	{
        public State_Idle()
		{

		}

        /// <inheritdoc cref="State.Enter(T)" />
        public override void Enter(Actor owner)
		{
            // Make idle the default state.
            owner.SetDefaultState(ActionType.Idle);
            // Re-enabled on every entry, so any state that disabled the collider gets it back once
            // the actor settles into idle.
            owner.m_Collider.enabled = true;
		}

        /// <inheritdoc cref="State.Execute(T, float)" />
        public override void Execute(Actor owner, float deltaTime)
		{
            // If we're a player or an NPC
            if (owner.IsPlayer || owner is NPC)
            {
                // If we're not alive, get knocked down
                if (!owner.IsAlive)
                {
                    // Only players and NPCs are knocked down when dead; other actors stay idle
                    // here.
                    fsm.ChangeState(ActionType.KnockedDown);
                }
            }
        }

        /// <inheritdoc cref="State.Exit(T)" />
        public override void Exit(Actor owner)
		{

		}
    }
}
