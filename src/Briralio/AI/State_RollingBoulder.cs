/*
 * Moves a boulder actor along the direction fixed at construction. It appears tiny and transparent
 * and grows and fades in. Once it is past the camera's x position and out of view, it waits
 * TIMEOUT_DURATION, then shrinks and fades out, returns to its default state and deactivates its
 * GameObject. It can't be attacked while in this state.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Rolling boulder state. Gets dynamically created and destroyed.
	/// </summary>
	public class State_RollingBoulder : State<ActionType, Actor>
	{
		private const float TIMEOUT_DURATION = 2.8f;
		private const float ENTRANCE_MULTIPLIER = 5f;

		private bool shouldTimeout;
		private float timer;
		private Vector2 moveDir;

		public State_RollingBoulder(Vector2 dir)
		{
			moveDir = dir;
		}

		public override void Enter(Actor owner)
		{
			shouldTimeout = false;
			// Once off screen, after TIMEOUT_DURATION (2.8s) the boulder starts fading out.
			timer = TIMEOUT_DURATION;
			owner.SetDefaultState (ActionType.Idle);
			owner.m_Avatar.enabled = true;
			// Starts at alpha 0 and scale 0.1 so the entrance lerp below has something to grow
			// from.
			owner.m_Avatar.SetAlpha (this, 0);
			owner.m_Avatar.SetScale (Vector2.one * 0.1f);
			owner.UpdateSprintState (false);
			owner.UpdateDesiredMoveDirection (Vector2.zero);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			Vector2 dir = moveDir;
			dir += Vector2.up * (targetY - owner.Position.y);
			owner.SetMoveVector (dir, owner.Speed);
			owner.UpdateSpriteFlip (dir.x);

			if (shouldTimeout) 
			{
				
				if (timer <= 0f)
				{
					// During the fade-out the early return skips the entrance scale and alpha
					// calls, which would otherwise undo the shrink and fade each frame. With
					// deltaTime 0.02, each step passes 0.1 to both calls.
					if (owner.m_Renderer.color.a > float.Epsilon)
					{
						owner.m_Avatar.LerpScale(0f, ENTRANCE_MULTIPLIER * deltaTime);
						owner.m_Avatar.MinusAlpha(this, ENTRANCE_MULTIPLIER * deltaTime);
						return;
					} 

					owner.RevertToDefaultState (false);
					owner.gameObject.SetActive (false);
				} 

				timer -= deltaTime;

			}

			// Only a boulder that has moved to the right of the camera centre and left the view
			// starts the timeout.
			if (owner.Position.x > GameCamera.Position.x && !owner.IsInView) {
				shouldTimeout = true;
			}


			// Scale up avatar when entering.
			owner.m_Avatar.LerpScale(1f, ENTRANCE_MULTIPLIER * deltaTime);
			owner.m_Avatar.AddAlpha(this, ENTRANCE_MULTIPLIER * deltaTime);

		}

		public override void Exit(Actor owner)
		{

		}

		private float targetY => GetOwner ().Position.y;

		public override bool IsAttackBusy
		{
			get => true;
        }

		public override bool IsVulnerable
		{
			get => false;
		}
    }
}
