/*
 * Dissolves an actor out and back in. The _Threshold material value rises from 0 to 1 as timer
 * squared, then falls from 1 to 0 as one minus the square root of timer, with timer advancing at
 * speed per second in each phase. The actor then reverts to its default state and can't attack,
 * move or be hurt meanwhile.
 */
using UnityEngine;
using Common;

namespace Briralio.AI
{
	/// <summary>
	/// Shadow dodge state. This state dissolves the entity
	/// out and back in.
	/// </summary>
	public class State_ShadowDodge : State<ActionType, Actor>
	{

		private float speed;
		private float timer;

		private bool fadeIn;


		/// <summary>
		/// With the default speed of 5, each phase lasts about 0.2 s.
		/// </summary>
		public State_ShadowDodge(float baseSpeed = 5f)
		{
			this.speed = baseSpeed;

			fadeIn = false;
		}

		/// <inheritdoc cref="State.Enter(T)" />
		public override void Enter(Actor owner)
		{
			owner.UpdateDesiredMoveDirection (Vector2.zero);
			timer = 0f;

			fadeIn = false;
			if (EntityExtensionMethods.IsShadowEnemy (owner)) {
				owner.m_Avatar.SwapShader (Shader.Find ("Briralio!/Sprites/Dissolve"));
				owner.m_Avatar.SetMaterialFloat("_Threshold", 0f);
			}

			ServiceLocator<SFXProvider>.GetService ().EnqueueSound (
				SoundType.ShadowFoeAppear, 
				owner.Position, 0.5f, 2f
			);
		}

		public override void Execute(Actor owner, float deltaTime)
		{
			if (fadeIn) {
				owner.m_Avatar.SetMaterialFloat ("_Threshold", 1 - Mathf.Pow(timer, 0.5f));
			} else {
				owner.m_Avatar.SetMaterialFloat ("_Threshold", Mathf.Pow (timer, 2));

				// When the first phase ends, the timer resets to 0 and the tick returns, so the
				// second phase starts from a full dissolve.
				if (timer >= 1f) 
				{
					timer = 0f;
					fadeIn = true;
					return;
				}
			}



			if (timer >= 1)
            {
				owner.RevertToDefaultState (false);
			}
			else
			{
				timer += deltaTime * speed;
			}

			timer = Mathf.Clamp01 (timer);
		}

		public override void Exit(Actor owner)
		{
			// The shader swapped in by Enter is undone here.
			owner.m_Avatar.RevertMaterials ();
		}

		public override bool IsAttackBusy
		{
			get => true;
        }
        public override bool IsMoveBusy
        {
			get => true;
        }
		public override bool IsVulnerable
		{
			get => false;
		}
    }
}
