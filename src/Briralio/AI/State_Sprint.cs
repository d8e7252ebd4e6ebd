using System.Linq;
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Sprint state. When active, sprints until the NPC reaches
	/// its desired side of the target. The animator subscribes to this state to play the sprint animation.
	/// </summary>
	public class State_Sprint : State<ActionType, Actor>
	{
		// Bump magic numbers
		const float MIN_DOT_PRODUCT_FOR_BUMP = 0.5f;

		// In case the NPC sprints into a corner somehow
		const float FAILSAFE_DURATION = 2.5f;

		float failsafeTimer; // Timer that counts down every frame.
		protected const float LUNGE_SCAN_DIST_MULTIPLIER = 1.5f;

		public State_Sprint()
		{

		}

		/// <inheritdoc cref="State.Enter(T)" />
		public override void Enter(Actor owner)
		{
			// Set before the NPC check, so non-NPC actors still get a fresh timer but skip the
			// rest.
			failsafeTimer = FAILSAFE_DURATION;

			var n = owner as NPC;

			if (!n)
			{
				return;
			}

			if(n.ShouldPollForATarget())
			{
				n.LocateTarget ();
				if (n.Target)
				{
					// The look side is the sign of the x offset: 1 for a target to the right, -1
					// to the left. Mathf.Sign returns 1 for 0, so equal x counts as right.
					n.UpdateTargetLookSide
					(Mathf.RoundToInt(Mathf.Sign(n.Target.Position.x - n.Position.x)));
				}
				else
				{
					// Without a target the NPC faces towards the camera's x.
					n.UpdateTargetLookSide
					(Mathf.RoundToInt(Mathf.Sign(GameCamera.Position.x - n.Position.x)));
				}
			}



			n.UpdateSprintState (true);
			n.ResetConfidence ();
		}

		public override void Execute(Actor _owner, float deltaTime)
		{
			var owner = _owner as NPC;
			// Only NPCs can sprint.
			if (!owner)
			{
				return;
			}

			// In case the target is lost or an attack interrupts the sprint.
			if (!owner.Target || owner.IsAttackBusy)
			{
				owner.RevertToDefaultState (false);
				return;
			}

			// targetLookSide is ±1, so the move direction is purely horizontal.
			Vector2 dir = (Vector2.right * owner.targetLookSide) ;

			owner.UpdateDesiredMoveDirection (dir);
			owner.UpdateSpriteFlip (owner.targetLookSide);

			// If we reached our destination, head back to the default state.
			if (owner.IsOnDesiredSide (owner.Target, owner.targetLookSide))
			{
				owner.RevertToDefaultState (false);
				return;
			}

			// The scan writes its hit into damageInfo.hit, using a distance multiplier of 1.5.
			if (owner.FrontScanTarget (out owner.damageInfo.hit, LUNGE_SCAN_DIST_MULTIPLIER)) 
			{
				owner.ChangeState (ActionType.Lunge);
			}

			// Knockdown the NPC if we hit a wall, because being stunlocked into a wall is unpleasant
			if (_owner.CheckObstruction(_owner.Velocity3D, Mathf.Max(Time.fixedDeltaTime, deltaTime), MIN_DOT_PRODUCT_FOR_BUMP))
			{
				// The probe time is never shorter than one physics step; MIN_DOT_PRODUCT_FOR_BUMP
				// (0.5) is passed as the bump threshold.
				owner.Knockdown (1f);
				return;
			}

			// Head back to the default state if we're stuck somewhere.
			if (failsafeTimer <= 0f)
            {
				// After 2.5s without reaching the desired side, the NPC gives up.
				owner.RevertToDefaultState (false);
			}
			else
			{
				failsafeTimer -= deltaTime;
			}
		}

		public override void Exit(Actor owner)
		{
			// Clears sprint and movement whichever branch ended the state.
			owner.UpdateSprintState (false);
			owner.UpdateDesiredMoveDirection (Vector2.zero);
		}
	}
}
