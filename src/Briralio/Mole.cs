/*
 * Burrowing NPC that adds hide, underground pursuit, burrow-in and pickup-throwing states to the
 * standard set, driven by a GlobalState_Mole. pickupInstances tracks thrown pickups not yet
 * collected, and each PickupCollectedEvent removes the one collected. ShouldThrowPickups allows a
 * throw only while the mole is in view, has a prefab and holds fewer than MAX_PICKUPS.
 */
using UnityEngine;
using Briralio.AI;
using System.Collections.Generic;

namespace Briralio
{
    public class Mole : NPC
    {
        [Space]
        [SerializeField]
        private Pickup thrownPickupPrefab;
        /// <summary>
        /// Created in AwakeSetup with capacity MAX_PICKUPS; it must exist before
        /// HandlePickupCollected or ShouldThrowPickups runs.
        /// </summary>
        internal List<Pickup> pickupInstances;
        private float avoidTimer = 0f;

        private const float AVOID_CHANCE_01 = 0.25f;
        private const float MIN_AVOID_TIME = 0.5f;
        private const float MAX_AVOID_TIME = 1f;
        private const float PICKUP_THROW_TIME = 1f;
        private const float HIDE_TIME = 2f;
        private const float UNDERGROUND_SPEED_MOD = 2.5f;
        private const int MAX_PICKUPS = 1;

        protected override void AwakeSetup()
        {
            base.AwakeSetup();

            pickupInstances = new List<Pickup>(MAX_PICKUPS);
        }

        protected override void SetupUniqueFSMStates()
        {
            FSM.AddState(ActionType.Pursue, new State_MolePursue());
            FSM.AddState(ActionType.Queueing, new State_MoleQueueing());
            FSM.AddState(ActionType.Approach, new State_MoleApproach(this, 0.25f));
            FSM.AddState(ActionType.WaitForBattleClear, new State_WaitForBattleClear(true, false));

            FSM.AddState(ActionType.DropIn, new State_DropIn(GRAVITY));
            FSM.AddState(ActionType.Idle, new State_NPCIdle());
            FSM.AddState(ActionType.Lunge, new State_Lunge(this, 1f));
            FSM.AddState(ActionType.Attacking, new State_NPCAttack(this, AttackDirection.Front));
            FSM.AddState(ActionType.Laugh, new State_Laugh());
            FSM.AddState(ActionType.Avoid, new State_Avoid(0.5f, 1f));
            FSM.AddState(ActionType.KnockedDown, new State_NPCKnockedDown(this));
            // Dodge chance rises with difficulty at 0.25 per tier, so tier 2 gives 0.5.
            FSM.AddState(ActionType.JumpBack, new State_NPCDodge(AVOID_CHANCE_01 * difficultyTier, 1.25f));
            FSM.AddState(ActionType.JumpForward, new State_NPCJump(1f, AttackDirection.Front, 1f));
            FSM.AddState(ActionType.Hesitate, new State_Hesitate(0.45f));

            // Unique behaviour
            FSM.AddState(ActionType.Hide, new State_Hide());
            FSM.AddState(ActionType.Creep, new State_UndergroundPursue());
            FSM.AddState(ActionType.ThrowPickup, new State_ThrowPickup(thrownPickupPrefab));
            FSM.AddState(ActionType.BurrowIn, new State_BurrowIn());

            FSM.SetGlobalState(new GlobalState_Mole());
        }

        protected override void SubscribeLifetimeEvents(bool shouldSubscribe)
        {
            base.SubscribeLifetimeEvents(shouldSubscribe);

            // Paired with removal so the listener is dropped when the lifetime subscription ends.
            if (shouldSubscribe)
                EventManager.AddGlobalListener<PickupCollectedEvent>(HandlePickupCollected);
            else
                EventManager.RemoveGlobalListener<PickupCollectedEvent>(HandlePickupCollected);
        }

        private void HandlePickupCollected(PickupCollectedEvent e)
        {
            // List.Remove leaves the list unchanged for pickups it doesn't hold, so collections of
            // other pickups have no effect.
            pickupInstances.Remove(e.CollectedPickup);
        }

        internal bool ShouldThrowPickups()
        {
            // With MAX_PICKUPS at 1, a second throw waits until the first pickup is collected.
            return IsInView && thrownPickupPrefab && pickupInstances.Count < MAX_PICKUPS;
        }
    }
}
