/*
 * Runs a flying actor's idle behaviour through a nested state machine. State_Fly owns the machine
 * and the wait timer, target point and ranges that both sub-states share. Fly_GoToPoint flies to a
 * random spot in view. Fly_LookAround then hovers there, flipping its sprite, until the wait runs
 * out and hands back to GoToPoint. Before each sub-machine update, the owner's leave timer is
 * checked; when it is spent, the state becomes FlyAway.
 */
using Briralio;
using Common;
using System;
using UnityEngine;

namespace Briralio.AI
{
    public class State_Fly : State_Idle
    {
        Common.StateMachine<FlyState, Actor> subFSM;
        /// <summary>
        /// Shared by both sub-states. Each flight sets it to 1 to 2 seconds, and LookAround counts
        /// it down.
        /// </summary>
        internal float waitTimer = 0f;
        internal Vector2 TargetPoint;

        internal Vector2 PursueTimeoutRange = new Vector2(2, 4);
        internal Vector2 WaitTimeRange = new Vector2(1, 2);
        public State_Fly(Actor a) : base()
        {
            subFSM = new Common.StateMachine<FlyState, Actor>(a, null, null, null);
            subFSM.AddState(FlyState.LookAround, new Fly_LookAround(this));
            subFSM.AddState(FlyState.GoToPoint, new Fly_GoToPoint(this));
            waitTimer = 0;
        }

        public override void Enter(Actor owner)
        {
            owner.SetDefaultState(ActionType.Idle);// prevents other states from overwritiong its own state machine state. aka.  "Move_10" etc etc
                                                   //if the timer was alive this is a hit reaction so we go back to lookAround
            if (owner.IsInView && waitTimer > 0)
                subFSM.ChangeState(FlyState.LookAround);
            else
                subFSM.ChangeState(FlyState.GoToPoint);

            // Activated after the starting sub-state is chosen; Exit deactivates it again.
            subFSM.Activate();
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            // Leaving takes priority, so the sub-machine is not updated on the frame the leave
            // timer runs out.
            if (leaveTimer <= 0)
            {
                owner.ChangeState(ActionType.FlyAway);
                return;
            }
            subFSM.m_Update(deltaTime);
        }

        public override void Exit(Actor owner)
        {
            subFSM.Deactivate();
        }

        public override void OnEvent(FSMEventType eventId)
        {
            switch (eventId)
            {
                case FSMEventType.Hit:
                    // Clearing the wait makes the next Enter start with GoToPoint. An active
                    // LookAround also ends its wait on its next update.
                    waitTimer = 0;
                    break;
            }
        }

        float leaveTimer => (GetOwner() as Fly).LeaveTimer;

    }
    internal class Fly_LookAround : Common.State<FlyState, Actor>
    {
        State_Fly parent;

        private float flipTime = 0;
        const float FLIP_DURATION = .5f;

        public Fly_LookAround(State_Fly parent) : base()
        {
            this.parent = parent;
        }
        public override void Enter(Actor owner)
        {
            // owner.SetDefaultState(ActionType.Idle); would override the parent's default state preventing future states besides "Move_10"
            owner.UpdateDesiredMoveDirection(Vector2.zero);
            flipTime = FLIP_DURATION;
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            // Every 0.5 seconds the sprite flips to face the other way.
            if (flipTime <= 0)
            {
                owner.UpdateSpriteFlip(-owner.ForwardDir.x);
                flipTime = FLIP_DURATION;
            }

            // Has passed the wait time
            if (waitTime <= 0)
            {
                ToPursue(owner);
            }

            waitTime -= deltaTime;
            flipTime -= deltaTime;
        }

        public override void Exit(Actor owner)
        {
        }

        void ToPursue(Actor owner)
        {
            fsm.ChangeState(FlyState.GoToPoint);
        }

        /// <summary>
        /// Reads and writes the parent's waitTimer, so the wait set by GoToPoint and cleared by a
        /// hit is the one counted here.
        /// </summary>
        float waitTime { get { return parent.waitTimer; } set { parent.waitTimer = value; } }

    }

    internal class Fly_GoToPoint : Common.State<FlyState, Actor>
    {
        State_Fly parent;

        private float pursueTime;
        float lastXSign;

        public Fly_GoToPoint(State_Fly parent) : base()
        {
            this.parent = parent;
            lastXSign = UnityEngine.Random.value < .5f ? -1 : 1;
        }
        public override void Enter(Actor owner)
        {
            PlayFlySound(owner);
            float time = UnityEngine.Random.Range(parent.PursueTimeoutRange.x, parent.PursueTimeoutRange.y);
            Camera cam = GameCamera.m_Camera;
            // Without a camera, the target point, wait and pursue time keep their previous values.
            if (!cam)
                return;
            parent.TargetPoint = GetTargetPointInView(owner);
            parent.waitTimer = UnityEngine.Random.Range(parent.WaitTimeRange.x, parent.WaitTimeRange.y);
            pursueTime = time;
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            Vector2 target = parent.TargetPoint - owner.Position;
            owner.UpdateSpriteFlip(target.x);
            // Compares squared distance with Speed squared times deltaTime. For example, speed 4
            // at 0.02 s gives 0.32, so the fly stops within about 0.57 units.
            if (target.sqrMagnitude >= owner.Speed * owner.Speed * deltaTime)
                owner.UpdateDesiredMoveDirection(target);
            else
            {
                fsm.ChangeState(FlyState.LookAround);
                return;
            }

            // Gives up after 2 to 4 seconds even if the point was not reached.
            if (pursueTime <= 0)
                fsm.ChangeState(FlyState.LookAround);
            else
            {
                pursueTime -= deltaTime;
            }
        }

        public override void Exit(Actor owner)
        {
        }

        Vector2 GetTargetPointInView(Actor owner)
        {
            Camera cam = GameCamera.m_Camera;
            // Viewport x is 0.2 to 0.8. The y chosen here is replaced below by a height near the
            // ground.
            Vector3 screenPoint = new Vector3(UnityEngine.Random.Range(.2f, 1f - .2f), Mathf.Min(UnityEngine.Random.Range(.35f, .65f), .75f), owner.transform.position.z);

            // Alternates screen sides. If the last point was left and x falls left, x is mirrored,
            // so 0.3 becomes 0.7. If the last was right and x falls right, 0.5 is subtracted, so
            // 0.7 becomes 0.2.
            if (screenPoint.x < .5f)
            {
                if (lastXSign < 0)
                    screenPoint.x = 1 - screenPoint.x;
            }
            else
            {
                if (lastXSign >= 0)
                    screenPoint.x = screenPoint.x - .5f;
            }
            lastXSign = screenPoint.x < .5f ? -1 : 1;
            Vector3 worldPosition = cam.ViewportToWorldPoint(screenPoint);
            // Height is the stage ground at that x, lowered by 0.5, plus a random offset of up to
            // 1.5 either way.
            float groundY = StageManager.GetYPositionFromX(worldPosition.x) - .5f;
            worldPosition.y = groundY + UnityEngine.Random.Range(-1.5f, 1.5f);

            return new Vector2(worldPosition.x, worldPosition.y);
        }

        void PlayFlySound(Actor owner)
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.FlyFly, owner.Position, 1f, 1f);
        }

    }

}
