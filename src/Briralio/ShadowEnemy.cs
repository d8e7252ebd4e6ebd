/*
 * Fades an actor in while it moves or is not vulnerable, and out while it stands still and
 * vulnerable. The alpha lives in an avatar tint keyed by this component, removed when the actor is
 * busy, dead or off stage.
 */
using UnityEngine;

namespace Briralio
{
	public class ShadowEnemy : MonoBehaviour
	{
		private Actor actor;

		private void Awake()
		{
			actor = GetComponent<Actor>();
		}

		private void OnDestroy()
		{
		}

		private void Update()
		{
			float deltaTime = Time.smoothDeltaTime;
			// Frames with no elapsed time are skipped, leaving the alpha unchanged.
			if (Mathf.Abs(deltaTime) < float.Epsilon)
			{
				return;
			}

			if (actor.HasEnteredStage && actor.IsAlive)
			{
				m_Update(deltaTime);
			}
			else
			{
				actor.m_Avatar.RemoveColorSource(this);
			}
		}

		internal void m_Update(float deltaTime)
		{
			if (actor.IsAttackBusy || actor.IsMoveBusy)
			{
				// Dropping the tint shows the actor at its untinted colour during attacks and
				// moves.
				actor.m_Avatar.RemoveColorSource(this);
				return;
			}
			
			if (actor.DesiredMoveDirection != Vector2.zero || !actor.IsInVulnerableState())
			{
				actor.m_Avatar.AddAlpha(this, deltaTime);
			}
			else
			{
				actor.m_Avatar.MinusAlpha(this, deltaTime);
			}
		}
	}
}
