using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_ExitStageRight : State<ActionType, Actor> 
	{
		private bool shouldTimeout;
		private float timer;

		private const float TIMEOUT_DURATION = 1f;
		private const float EXIT_STAGE_Y_ADJUST = 1.25f;

		public State_ExitStageRight()
		{ 
		}

		public override void Enter(Actor owner)
		{
			shouldTimeout = false;
			timer = TIMEOUT_DURATION;
			owner.UpdateSprintState(false);
			owner.UpdateDesiredMoveDirection(Vector2.zero);
		}
		public override void Execute(Actor owner, float deltaTime)
		{
			if (shouldTimeout)
			{
				if (timer < float.Epsilon)
				{
					owner.UpdateDesiredMoveDirection(Vector2.zero);
				}
				else
				{
					timer -= deltaTime;
				}
			}
			else
			{
				// Example: camera y 3 and actor y 0 give yDiff 1.75, so the move direction is (1,
				// 1.75).
				float yDiff = (GameCamera.Position.y - EXIT_STAGE_Y_ADJUST) - owner.Position.y;
				Vector2 moveDir = Vector2.right + (Vector2.up * yDiff);
				owner.UpdateDesiredMoveDirection(moveDir);
				owner.UpdateSpriteFlip(moveDir.x);

				if (owner.Position.x > GameCamera.Position.x && !owner.IsInView)
				{
					shouldTimeout = true;
				}
			}
		}
		public override void Exit(Actor owner)
		{
		}

		public override bool IsAttackBusy { get { return true; } }
	}
}
