/*
 * Makes a confused actor alternate between two sub-states: a half-second pause that stops
 * movement, picks a new heading and flips the sprite every 0.125 s, then a wander of 0.5 to 1.0 s
 * along that heading. State_Confused owns the sub-machine and the ConfusedData that both children
 * reach through their parent reference; the pause writes targetHeading and the wander reads it.
 * Entering always restarts at the heading pick, exiting deactivates the sub-machine, and each
 * Execute checks that the owner is still confused before ticking it.
 */
using Common;
using UnityEngine;
namespace Briralio.AI {
public class State_Confused : State<ActionType, Actor> {
    internal ConfusedData data;
    protected StateMachine<ConfusedState, Actor> subFSM;
    public State_Confused(Actor a) {
        InitSubFSM(a);
    }
    protected void InitSubFSM(Actor a) {
        subFSM = new StateMachine<ConfusedState, Actor>(a);
        subFSM.AddState(ConfusedState.SelectNewHeading, new Confused_SelectNewHeading(this));
        subFSM.AddState(ConfusedState.Wander, new Confused_Wander(this));
        // Enter reverts to this state, so every bout of confusion begins with a pause before any
        // movement.
        subFSM.SetDefaultState(ConfusedState.SelectNewHeading);
    }
    public override void Enter(Actor owner) {
        subFSM.RevertToDefaultState();
        subFSM.Activate();
    }
    public override void Execute(Actor owner, float deltaTime) {
        // The sub-states never test confusion themselves, so this per-frame check is what sends
        // the owner back to its default state once it wears off.
        if (!owner.IsConfused()) {
            owner.RevertToDefaultState();
        }
        subFSM.m_Update(deltaTime);
    }
    public override void Exit(Actor owner) {
        subFSM.Deactivate();
    }
}
internal class Confused_SelectNewHeading : State<ConfusedState, Actor> {
    private State_Confused parent;
    private float timer;
    private float flipTime;
    private const float FLIP_DURATION = 0.125f;
    private const float DURATION = 0.5f;
    public Confused_SelectNewHeading(State_Confused parent) {
        this.parent = parent;
    }
    public override void Enter(Actor owner) {
        flipTime = FLIP_DURATION;
        timer = DURATION;

        owner.UpdateSprintState(false);
        owner.UpdateDesiredMoveDirection(Vector2.zero);

        if (owner.IsInView) {
            parent.data.targetHeading = Random.insideUnitCircle;
        } else {
            // Off screen, the heading points at the camera so the wandering actor drifts back
            // toward the view.
            parent.data.targetHeading = GameCamera.Position - owner.Position;
        }
    }
    public override void Execute(Actor owner, float deltaTime) {
        // The check comes before the decrement, so the first flip happens one frame after flipTime
        // reaches zero.
        if (flipTime <= 0) {
            owner.UpdateSpriteFlip(-owner.ForwardDir.x);
            flipTime = FLIP_DURATION;
        } else {
            flipTime -= deltaTime;
        }

        if (timer > 0) {
            timer -= deltaTime;
        } else {
            fsm.ChangeState(ConfusedState.Wander);
        }
    }
    public override void Exit(Actor owner) {

    }
}
internal class Confused_Wander : State<ConfusedState, Actor> {
    private State_Confused parent;
    private float timer;
    private const float MIN_DURATION = 0.5f;
    private const float RANDOM_MAX = 0.5f;
    public Confused_Wander(State_Confused parent) {
        this.parent = parent;
    }
    public override void Enter(Actor owner) {
        // Random.value lies in [0, 1], so the wander lasts between 0.5 and 1.0 s before a new
        // heading is picked.
        timer = MIN_DURATION + Random.value * RANDOM_MAX;
    }
    public override void Execute(Actor owner, float deltaTime) {
        owner.UpdateSprintState(false);
        owner.UpdateSpriteFlip(parent.data.targetHeading.x);
        owner.UpdateDesiredMoveDirection(parent.data.targetHeading);
        if (timer >= 0) {
            timer -= deltaTime;
        } else {
            fsm.ChangeState(ConfusedState.SelectNewHeading);
        }
    }
    public override void Exit(Actor owner) {

    }
}
}
