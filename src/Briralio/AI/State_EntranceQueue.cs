/*
 * Holds an actor waiting to enter the stage, then sends it to the entrance state that matches its
 * m_EntranceType. While the type is None it only waits, with its collider enabled for a
 * FallingHazard and disabled for everything else. Once a type is set, the next update changes
 * state. Leaving plays the shadow-foe appear sound for shadow enemies. The queued actor is not
 * vulnerable to attacks or specials.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_EntranceQueue : State<ActionType, Actor>
	{
		public State_EntranceQueue() { }

		public override void Enter(Actor owner)
		{
			owner.m_Collider.enabled = (owner is FallingHazard);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			// Waiting costs nothing per frame; the actor leaves this state only after something
			// outside sets an entrance type.
			if (owner.m_EntranceType == EnterStageType.None) return;

			// Jump-in entrances keep the collider off. Every other entrance turns it on just
			// before the state change.
			owner.m_Collider.enabled = !(owner.m_EntranceType == EnterStageType.BackgroundJumpIn ||
				owner.m_EntranceType == EnterStageType.ForegroundJumpIn);

			switch (owner.m_EntranceType)
			{
				case EnterStageType.BackgroundJumpIn:
					owner.ChangeState(ActionType.BackgroundJumpIn);
					break;
				case EnterStageType.ForegroundJumpIn:
					owner.ChangeState(ActionType.ForegroundJumpIn);
					break;
				case EnterStageType.DropIn:
					owner.ChangeState(ActionType.DropIn);
					break;
				case EnterStageType.FadeIn:
					owner.ChangeState(ActionType.FadeIn);
					break;
				case EnterStageType.BurrowIn:
					owner.ChangeState(ActionType.BurrowIn);
					break;
				case EnterStageType.SprintIn:
					owner.ChangeState(ActionType.SprintIn);
					break;
				case EnterStageType.SmokePoof:
					owner.ChangeState(ActionType.SmokePoofEnter);
					break;
				case EnterStageType.SpringForth:
					owner.ChangeState(ActionType.SpringForth);
					break;
				case EnterStageType.WaitForBattleClear:
					owner.ChangeState(ActionType.WaitForBattleClear);
					break;
				case EnterStageType.WaitForCamera:
					owner.ChangeState(ActionType.WaitForCamera);
					break;
				case EnterStageType.WaitForProximity:
					owner.ChangeState(ActionType.WaitForProximity);
					break;
				case EnterStageType.Getup:
					owner.ChangeState(ActionType.Appear_Getup);
					break;
				case EnterStageType.StatueEnter:
					owner.ChangeState(ActionType.StatueEnter);
					break;
				// Any entrance type without its own case here goes to the plain Appear state.
				default:
					owner.ChangeState(ActionType.Appear);
					break;
			}
		}
		public override void Exit(Actor owner)
		{
			HandleEnterFX(owner);
		}

		private void HandleEnterFX(Actor owner)
		{
			if (owner.IsShadowEnemy())
			{
				switch (owner.m_EntranceType)
				{
					// The three wait entrances play no sound on this exit. Every other entrance
					// plays it once at the actor's position.
					case EnterStageType.WaitForCamera:
					case EnterStageType.WaitForBattleClear:
					case EnterStageType.WaitForProximity:
						break;
					default:
						ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.ShadowFoeAppear, owner.Position, 1f, 1f);
						break;
				}
			}
		}

		public override bool IsVulnerable { get { return false; } }
		public override bool IsVulnerableToSpecials { get { return false; } }
	}
}
