/*
 * Bridges an Actor's gameplay events to animation. It finds the Actor on the same GameObject in
 * Awake and subscribes one private handler per Actor event in Start. Each handler forwards the
 * event's payload to an abstract hook, which a subclass implements against its own animation
 * system. AwakeSetup runs just after the Actor is found, and StartSetup runs before any
 * subscription, so a subclass's Start-time state already exists when the first event arrives.
 * OnDestroy removes exactly the set of handlers Start added, so the Actor does not keep calling
 * into a destroyed handler.
 */
using UnityEngine;

namespace Briralio
{
	public abstract class AnimationHandler : MonoBehaviour
	{
		/// <summary>
		/// Set once in Awake from the same GameObject and read-only to subclasses, which read
		/// values such as BaseSpeed, ForwardDir and Health01 from it.
		/// </summary>
		protected Actor actor { get; private set; }

		private void Awake()
		{
			// GetComponent returns null when no Actor sits on this GameObject, and the
			// subscriptions in Start would then throw, so an Actor must be on the same object as
			// this component.
			actor = GetComponent<Actor>();
			// Runs after actor is assigned, so an override may already read it.
			AwakeSetup();
		}

		private void Start()
		{
			// StartSetup has to come before the subscriptions because the handlers call the
			// abstract hooks, and a subclass may build state here (AnimatorHandler collects its
			// Animators) that those hooks need.
			StartSetup();

			// Each += below has a matching -= in OnDestroy; an event added here but not removed
			// there leaves the Actor holding this handler after destruction.
			actor.OnAnimSpeed += Actor_OnAnimSpeed;
			actor.OnStruckCount += Actor_OnStruckCount;

			// Heal and Hurt share one handler, which ignores the event args and rereads
			// actor.Health01.
			actor.OnHeal += Actor_OnHealthChange;
			actor.OnHurt += Actor_OnHealthChange;

			actor.OnMove += Actor_OnMove;
			actor.OnSprinting += Actor_OnSprinting;
			actor.OnWaiting += Actor_OnWaiting;
			actor.OnHefting += Actor_OnHefting;
			actor.OnLaughing += Actor_OnLaughing;
			actor.OnHammernado += Actor_OnHammernado;
			actor.OnClimbIn += Actor_OnClimbIn;

			actor.OnRevive += Actor_OnRevive;
			actor.OnAttack += Actor_OnAttack;
			actor.OnThrow += Actor_OnThrow;
			actor.OnLunge += Actor_OnLunge;
			actor.OnGroundPoundBegin += Actor_OnGroundPoundBegin;
			actor.OnGroundPoundHit += Actor_OnGroundPoundHit;
			actor.OnJumpAttack += Actor_OnJumpAttack;
			actor.OnJump += Actor_OnJump;
			// A drop-in jump plays the same Jump animation as a normal jump.
			actor.OnDropInJump += Actor_OnJump;
			actor.OnRoll += Actor_OnRoll;
			actor.OnSlide += Actor_OnSlide;
			actor.OnHit += Actor_OnHit;
			actor.OnBlock += Actor_OnBlock;

			actor.OnSupine += Actor_OnGroundFlop;
			actor.OnHefted += Actor_OnHefted;
			actor.OnGetUp += Actor_OnGetUp;
			actor.OnHeft += Actor_OnHeft;
			actor.OnSlammed += Actor_OnSlammed;

			actor.OnSpecial += Actor_OnAbility;

			actor.OnSpriteFlip += Actor_OnSpriteFlip;
		}

		private void OnDestroy()
		{
			// Unity's bool check on a component is false for a destroyed Actor as well as for
			// null, so the two objects can be destroyed in either order, and a missing Actor from
			// Awake is skipped.
			if (actor)
			{
				actor.OnAnimSpeed -= Actor_OnAnimSpeed;
				actor.OnStruckCount -= Actor_OnStruckCount;

				actor.OnHeal -= Actor_OnHealthChange;
				actor.OnHurt -= Actor_OnHealthChange;

				actor.OnMove -= Actor_OnMove;
				actor.OnSprinting -= Actor_OnSprinting;
				actor.OnWaiting -= Actor_OnWaiting;
				actor.OnHefting -= Actor_OnHefting;
				actor.OnLaughing -= Actor_OnLaughing;
				actor.OnHammernado -= Actor_OnHammernado;
				actor.OnClimbIn -= Actor_OnClimbIn;

				actor.OnRevive -= Actor_OnRevive;
				actor.OnAttack -= Actor_OnAttack;
				actor.OnThrow -= Actor_OnThrow;
				actor.OnLunge -= Actor_OnLunge;
				actor.OnGroundPoundBegin -= Actor_OnGroundPoundBegin;
				actor.OnGroundPoundHit -= Actor_OnGroundPoundHit;
				actor.OnJumpAttack -= Actor_OnJumpAttack;
				actor.OnJump -= Actor_OnJump;
				actor.OnDropInJump -= Actor_OnJump;
				actor.OnRoll -= Actor_OnRoll;
				actor.OnSlide -= Actor_OnSlide;
				actor.OnHit -= Actor_OnHit;
				actor.OnBlock -= Actor_OnBlock;

				actor.OnSupine -= Actor_OnGroundFlop;
				actor.OnHefted -= Actor_OnHefted;
				actor.OnGetUp -= Actor_OnGetUp;
				actor.OnHeft -= Actor_OnHeft;
				actor.OnSlammed -= Actor_OnSlammed;

				actor.OnSpecial -= Actor_OnAbility;

				actor.OnSpriteFlip -= Actor_OnSpriteFlip;
			}
		}

		private void Actor_OnMove(object sender, EventArgs<Vector2> e)
		{
			// Only the move event is gated on this component being active and enabled; every other
			// event is forwarded regardless.
			if (isActiveAndEnabled)
			{
				if (actor)
				{
					// Airborne state is refreshed from actor.IsGrounded on every move event,
					// before the movement value, so InAir matches the grounding at the time the
					// motion is reported.
					InAir(!actor.IsGrounded);
				}
				Move(e.Value);
			}
		}

		private void Actor_OnSpriteFlip(object sender, EventArgs<bool> e)
		{
			Turn(e.Value);
		}

		private void Actor_OnAnimSpeed(object sender, EventArgs<float> e)
		{
			SetSpeed(e.Value);
		}

		private void Actor_OnStruckCount(object sender, EventArgs<int> e)
		{
			SetStruckCount(e.Value);
		}

		private void Actor_OnHealthChange(object sender, System.EventArgs e)
		{
			// Reads the normalized health at the moment of the event, so heal and hurt both push
			// the same current value.
			UpdateHealth01(actor.Health01);
		}

		private void Actor_OnSprinting(object sender, EventArgs<bool> e)
		{
			Sprint(e.Value);
		}

		private void Actor_OnWaiting(object sender, EventArgs<bool> e)
		{
			Waiting(e.Value);
		}

		private void Actor_OnHefting(object sender, EventArgs<bool> e)
		{
			Hefting(e.Value);
		}

		private void Actor_OnLaughing(object sender, EventArgs<bool> e)
		{
			Laughing(e.Value);
		}

		private void Actor_OnHammernado(object sender, EventArgs<bool> e)
		{
			Hammernado(e.Value);
		}

		private void Actor_OnClimbIn(object sender, EventArgs<bool> e)
		{
			ClimbIn(e.Value);
		}

		private void Actor_OnRevive(object sender, System.EventArgs e)
		{
			// Revive maps to a full animation reset rather than to a specific trigger.
			ResetAnimation();
		}

		private void Actor_OnHit(object sender, System.EventArgs e)
		{
			Hit();
		}

		private void Actor_OnBlock(object sender, System.EventArgs e)
		{
			Block();
		}

		private void Actor_OnWindup(object sender, System.EventArgs e)
		{
			Windup();
		}

		private void Actor_OnAttack(object sender, EventArgs<string> e)
		{
			Attack(e.Value);
		}

		private void Actor_OnThrow(object sender, System.EventArgs e)
		{
			Throw();
		}

		private void Actor_OnLunge(object sender, System.EventArgs e)
		{
			Lunge();
		}

		private void Actor_OnGroundPoundBegin(object sender, System.EventArgs e)
		{
			BeginGroundPound();
		}

		private void Actor_OnGroundPoundHit(object sender, System.EventArgs e)
		{
			GroundPoundHit();
		}

		private void Actor_OnJumpAttack(object sender, System.EventArgs e)
		{
			JumpAttack();
		}

		private void Actor_OnKick(object sender, System.EventArgs e)
		{
			Kick();
		}

		private void Actor_OnJump(object sender, System.EventArgs e)
		{
			Jump();
		}

		private void Actor_OnRoll(object sender, System.EventArgs e)
		{
			Roll();
		}

		private void Actor_OnSlide(object sender, System.EventArgs e)
		{
			Slide();
		}

		private void Actor_OnAbility(object sender, System.EventArgs e)
		{
			Ability();
		}

		private void Actor_OnGroundFlop(object sender, EventArgs<bool> e)
		{
			GroundFlop(e.Value);
		}

		private void Actor_OnHefted(object sender, EventArgs<bool> e)
		{
			HeftedFlop(e.Value);
		}

		private void Actor_OnSlammed(object sender, EventArgs<bool> e)
		{
			Slammed(e.Value);
		}

		private void Actor_OnGetUp(object sender, System.EventArgs e)
		{
			GetUp();
		}

		private void Actor_OnHeft(object sender, System.EventArgs e)
		{
			Heft();
		}

		protected abstract void StartSetup();
		protected abstract void AwakeSetup();

		protected abstract void SetSpeed(float speed);
		/// <summary>
		/// Receives a trigger name chosen by the Actor rather than a fixed enum value.
		/// </summary>
		protected abstract void Attack(string trigger);
		protected abstract void SetStruckCount(int count);
		protected abstract void Throw();
		protected abstract void Windup();
		protected abstract void Lunge();
		protected abstract void BeginGroundPound();
		protected abstract void GroundPoundHit();
		protected abstract void JumpAttack();
		protected abstract void Kick();
		protected abstract void Jump();
		protected abstract void Roll();
		protected abstract void Slide();
		protected abstract void Hit();
		protected abstract void Block();
		protected abstract void Ability();
		protected abstract void GroundFlop(bool isSupine);
		protected abstract void HeftedFlop(bool isHeld);
		protected abstract void GetUp();
		protected abstract void Heft();
		protected abstract void Slammed(bool isSlammed);
		protected abstract void ResetAnimation();
		protected abstract void Move(Vector2 move);
		protected abstract void Sprint(bool isSprinting);
		protected abstract void Waiting(bool isWaiting);
		protected abstract void Hefting(bool isHefting);
		protected abstract void InAir(bool isinAir);
		protected abstract void Laughing(bool isLaughing);
		protected abstract void ClimbIn(bool isLaughing);
		protected abstract void Hammernado(bool value);
		protected abstract void Turn(bool value);
		protected abstract void UpdateHealth01(float health01);
	}
}
