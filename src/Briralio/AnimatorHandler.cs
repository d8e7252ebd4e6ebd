/*
 * Drives every Animator under this object from the Actor events routed by AnimationHandler.
 * Parameter names are string constants, grouped per parameter kind into static name tables keyed
 * by enums. The first instance to wake hashes them with Animator.StringToHash into static ID
 * tables, which all instances then share. StartSetup collects the child Animators, and each hook
 * writes one parameter to all of them, mostly through the ID tables, while Move computes a
 * smoothed, direction-aware speed itself. The four comparer classes give those dictionaries enum
 * equality through == and the enum's own hash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	internal class AnimationTriggerTypeComparer : IEqualityComparer<AnimationTriggerType>
	{
		public bool Equals(AnimationTriggerType i1, AnimationTriggerType i2)
		{
			return i1 == i2;
		}
		public int GetHashCode(AnimationTriggerType i)
		{
			return i.GetHashCode();
		}
	}

	internal class AnimationIntTypeComparer : IEqualityComparer<AnimationIntType>
	{
		public bool Equals(AnimationIntType i1, AnimationIntType i2)
		{
			return i1 == i2;
		}
		public int GetHashCode(AnimationIntType i)
		{
			return i.GetHashCode();
		}
	}

	internal class AnimationFloatTypeComparer : IEqualityComparer<AnimationFloatType>
	{
		public bool Equals(AnimationFloatType i1, AnimationFloatType i2)
		{
			return i1 == i2;
		}
		public int GetHashCode(AnimationFloatType i)
		{
			return i.GetHashCode();
		}
	}

	internal class AnimationBoolTypeComparer : IEqualityComparer<AnimationBoolType>
	{
		public bool Equals(AnimationBoolType i1, AnimationBoolType i2)
		{
			return i1 == i2;
		}
		public int GetHashCode(AnimationBoolType i)
		{
			return i.GetHashCode();
		}
	}

	public class AnimatorHandler : AnimationHandler
	{
		/// <summary>
		/// Filled in StartSetup and null until then, so a Set helper called earlier would throw.
		/// </summary>
		private Animator[] animators;

		/// <summary>
		/// Running blend of recent normalized movement, used by Move to measure how sharply
		/// direction changed; starts at zero.
		/// </summary>
		private Vector2 lastMoveLerp;

		/// <summary>
		/// The ID tables start null and are built once by the first AwakeSetup; being static, they
		/// are shared by every instance.
		/// </summary>
		private static Dictionary<AnimationTriggerType, int> triggerIDLookup;
		/// <summary>
		/// SetTrigger(AnimationTriggerType) throws KeyNotFoundException for any enum value missing
		/// from this table, and the same holds for the int, float and bool tables below.
		/// </summary>
		private static Dictionary<AnimationTriggerType, string> triggerNameLookup = new Dictionary<AnimationTriggerType, string>(new AnimationTriggerTypeComparer()) 
		{
			{ AnimationTriggerType.Hit, HIT_TRIGGER },
			{ AnimationTriggerType.Block, BLOCK_TRIGGER },
			{ AnimationTriggerType.Attack, ATTACK_TRIGGER },
			{ AnimationTriggerType.Attack2, ATTACK_TRIGGER_2 },
			{ AnimationTriggerType.Windup, WINDUP_TRIGGER },
			{ AnimationTriggerType.Lunge, LUNGE_TRIGGER },
			{ AnimationTriggerType.JumpAttack, JUMP_ATTACK_TRIGGER },
			{ AnimationTriggerType.Jump, JUMP_TRIGGER },
			{ AnimationTriggerType.Kick, KICK_TRIGGER },
			{ AnimationTriggerType.Roll, ROLL_TRIGGER },
			{ AnimationTriggerType.Slide, SLIDE_TRIGGER },
			{ AnimationTriggerType.Throw, THROW_TRIGGER },
			{ AnimationTriggerType.Ability, ABILITY_TRIGGER },
			{ AnimationTriggerType.Getup, GET_UP_TRIGGER },
			{ AnimationTriggerType.Heft, HEFT_TRIGGER },
			{ AnimationTriggerType.GroundFlop, GROUND_FLOP_TRIGGER },
			{ AnimationTriggerType.HeftedFlop, HEFTED_FLOP_TRIGGER },
			{ AnimationTriggerType.Slam, SLAM_TRIGGER },
			{ AnimationTriggerType.Hammernado, HAMMERNADO_TRIGGER },
			{ AnimationTriggerType.GroundPound, GROUND_POUND_TRIGGER },
			{ AnimationTriggerType.GroundPoundHit, GROUND_POUND_HIT_TRIGGER }
		};

		private static Dictionary<AnimationIntType, int> intIDLookup;
		private static Dictionary<AnimationIntType, string> intNameLookup = new Dictionary<AnimationIntType, string>(new AnimationIntTypeComparer()) 
		{
			{ AnimationIntType.StruckCount, STRUCK_COUNT_INT }
		};

		private static Dictionary<AnimationFloatType, int> floatIDLookup;
		private static Dictionary<AnimationFloatType, string> floatNameLookup = new Dictionary<AnimationFloatType, string>(new AnimationFloatTypeComparer())
		{
			{ AnimationFloatType.MoveMultiplier, MOVE_MULTIPLIER_FLOAT },
			{ AnimationFloatType.SpeedMultiplier, SPEED_MULTIPLIER_FLOAT },
			{ AnimationFloatType.Health01, HEALTH01_FLOAT }
		};

		private static Dictionary<AnimationBoolType, int> boolIDLookup;
		private static Dictionary<AnimationBoolType, string> boolNameLookup = new Dictionary<AnimationBoolType, string>(new AnimationBoolTypeComparer())
		{
			{ AnimationBoolType.Move, MOVE_BOOL },
			{ AnimationBoolType.Sprint, SPRINT_BOOL },
			{ AnimationBoolType.Wait, WAIT_BOOL },
			{ AnimationBoolType.Hefting, HEFTING_BOOL },
			{ AnimationBoolType.Laugh, LAUGH_BOOL },
			{ AnimationBoolType.Slam, SLAM_BOOL },
			{ AnimationBoolType.Supine, SUPINE_BOOL },
			{ AnimationBoolType.Hefted, HEFTED_BOOL },
			{ AnimationBoolType.Hammernado, HAMMERNADO_BOOL },
			{ AnimationBoolType.InAir, IN_AIR_BOOL },
			{ AnimationBoolType.ClimbIn, CLIMB_IN_BOOL },
			{ AnimationBoolType.Turn, TURN_BOOL }
		};

		/// <summary>
		/// These strings must match the parameter names in the Animator controllers exactly,
		/// because both the hashes and the string overloads find parameters by name.
		/// </summary>
		private const string MOVE_BOOL = "Move Bool";
		private const string SPRINT_BOOL = "Sprint Bool";
		private const string IN_AIR_BOOL = "InAir Bool";
		private const string WAIT_BOOL = "Wait Bool";
		private const string HEFTING_BOOL = "Hefting Bool";
		private const string LAUGH_BOOL = "Laugh Bool";
		private const string SLAM_BOOL = "Slam Bool";
		private const string SUPINE_BOOL = "Supine Bool";
		private const string HEFTED_BOOL = "Hefted Bool";
		private const string HAMMERNADO_BOOL = "Hammernado Bool";
		private const string CLIMB_IN_BOOL = "Climb In Bool";
		private const string TURN_BOOL = "Turn Bool";

		private const string HIT_TRIGGER = "Hit Trigger";
		private const string GROUND_POUND_TRIGGER = "Ground Pound Trigger";
		private const string GROUND_POUND_HIT_TRIGGER = "Ground Pound Hit Trigger";
		private const string BLOCK_TRIGGER = "Block Trigger";
		private const string ATTACK_TRIGGER = "Attack Trigger";
		private const string ATTACK_TRIGGER_2 = "Attack Trigger 2";
		private const string WINDUP_TRIGGER = "Windup Trigger";
		private const string LUNGE_TRIGGER = "Lunge Trigger";
		private const string JUMP_ATTACK_TRIGGER = "Jump Attack Trigger";
		private const string JUMP_TRIGGER = "Jump Trigger";
		private const string KICK_TRIGGER = "Kick Trigger";
		private const string ROLL_TRIGGER = "Roll Trigger";
		private const string SLIDE_TRIGGER = "Slide Trigger";
		private const string THROW_TRIGGER = "Throw Trigger";
		private const string ABILITY_TRIGGER = "Ability Trigger";
		private const string GET_UP_TRIGGER = "Get Up Trigger";
		private const string HEFT_TRIGGER = "Heft Trigger";
		private const string GROUND_FLOP_TRIGGER = "Ground Flop Trigger";
		private const string HEFTED_FLOP_TRIGGER = "Hefted Flop Trigger";
		private const string SLAM_TRIGGER = "Slam Trigger";
		private const string HAMMERNADO_TRIGGER = "Hammernado Trigger";


		private const string STRUCK_COUNT_INT = "Struck Int";

		private const string MOVE_MULTIPLIER_FLOAT = "Move Speed";
		private const string SPEED_MULTIPLIER_FLOAT = "Speed";
		private const string HEALTH01_FLOAT = "Health01";

		/// <summary>
		/// Each null check lets only the first instance build a table, and later instances reuse
		/// it. The static name tables are filled by their initializers before this runs.
		/// </summary>
		protected override void AwakeSetup()
		{
			if (triggerIDLookup == null)
			{
				triggerIDLookup = new Dictionary<AnimationTriggerType, int>(new AnimationTriggerTypeComparer());
				SetupIdLookup(ref triggerIDLookup, triggerNameLookup);
			}

			if (boolIDLookup == null)
			{
				boolIDLookup = new Dictionary<AnimationBoolType, int>(new AnimationBoolTypeComparer());
				SetupIdLookup(ref boolIDLookup, boolNameLookup);
			}

			if (intIDLookup == null)
			{
				intIDLookup = new Dictionary<AnimationIntType, int>(new AnimationIntTypeComparer());
				SetupIdLookup(ref intIDLookup, intNameLookup);
			}

			if (floatIDLookup == null)
			{
				floatIDLookup = new Dictionary<AnimationFloatType, int>(new AnimationFloatTypeComparer());
				SetupIdLookup(ref floatIDLookup, floatNameLookup);
			}
		}

		protected override void StartSetup()
		{
			animators = GetComponentsInChildren<Animator>();
		}

		/// <summary>
		/// Add throws on a key already present, so this may only fill an empty table, which the
		/// null checks in AwakeSetup ensure.
		/// </summary>
		void SetupIdLookup<T>(ref Dictionary<T, int> target, Dictionary<T, string> names)
		{
			foreach (KeyValuePair<T, string> kvp in names)
			{
				target.Add(kvp.Key, Animator.StringToHash(kvp.Value));
			}
		}

		protected override void SetSpeed(float speed)
		{
			SetFloat(AnimationFloatType.SpeedMultiplier, speed);
		}

		protected override void SetStruckCount(int count)
		{
			SetInt(AnimationIntType.StruckCount, count);
		}

		protected override void UpdateHealth01(float health01)
		{
			SetFloat(AnimationFloatType.Health01 , health01);
		}

		protected override void Move(Vector2 move)
		{
			// Set the animators move multiplier to what we the actor moved this frame.
			// We normalize the movement speed and cap it at some amount.
			float animMoveMultiplier = 0;
			// Zero movement skips normalization and leaves the multiplier at 0, and the Move bool
			// is then cleared below.
			bool isZero = Mathf.Abs(move.x) < float.Epsilon && Mathf.Abs(move.y) <= float.Epsilon;
			if (!isZero)
			{
				// Divides by BaseSpeed, floored at 1 so a base speed below 1 does not inflate the
				// value, then caps the magnitude at 3. Example: move (6, 0) with BaseSpeed 4
				// becomes (1.5, 0) and gives 1.5; move (20, 0) would give 5, capped to 3.
				move /= Mathf.Max(1f, actor.BaseSpeed);
				animMoveMultiplier = Mathf.Min(3f, move.magnitude);
			}

			// Lerp between last move and new move and determine how much the actor changed direction during the lerp
			float dot = Vector2.Dot(move, lastMoveLerp);
			// A reversal amplifies the value, while motion in the same direction leaves it at 1.
			// With move (1.5, 0) against lastMoveLerp (1.5, 0), the dot is 2.25 and (1 - 2.25) *
			// 1.5 is negative, so the amount is 1. Against (-1.5, 0), the dot is -2.25 and the
			// amount is 3.25 * 1.5 = 4.875. With zero move the amount is 1.5, but the multiplier
			// is already 0.
			float directionEffectAmount = Mathf.Max(1f, (1f - dot) * 1.5f);

			// Mathf.Sign returns 1 for zero, so the result is -1 only when horizontal movement
			// points against ForwardDir.x. For example, moving left (-1) while facing right (1)
			// makes the value sent negative.
			float mult = Mathf.Abs(Mathf.Sign(move.x) - Mathf.Sign(actor.ForwardDir.x)) > float.Epsilon ? -1 : 1;
			mult *= directionEffectAmount;

			for (int i = 0; i < animators.Length; i++)
			{
				// The damped SetFloat overload with a 0.1 second damp time eases the parameter
				// toward the new value over frames. This float and the bool are set by name rather
				// than through the ID tables.
				animators[i].SetFloat(MOVE_MULTIPLIER_FLOAT, animMoveMultiplier * mult, 0.1f, Time.deltaTime);
				animators[i].SetBool(MOVE_BOOL, !isZero);
			}

			// Moves lastMoveLerp 2.75 * deltaTime of the way toward the normalized move, about
			// 4.6% per frame at 60 fps, so after a reversal the dot stays strongly negative for
			// several frames. Lerp clamps t at 1, so a frame longer than about 0.36 s snaps it
			// fully.
			lastMoveLerp = Vector2.Lerp(lastMoveLerp, move, 2.75f * Time.deltaTime);
		}

		protected override void Sprint(bool isSprinting)
		{
			SetBool(AnimationBoolType.Sprint, isSprinting);
		}

		protected override void Waiting(bool isWaiting)
		{
			SetBool(AnimationBoolType.Wait, isWaiting);
		}

		protected override void Hefting(bool isHefting)
		{
			SetBool(AnimationBoolType.Hefting, isHefting);
		}

		protected override void Laughing(bool isLaughing)
		{
			SetBool(AnimationBoolType.Laugh, isLaughing);
		}

		protected override void ClimbIn(bool isClimbing)
		{
			SetBool(AnimationBoolType.ClimbIn, isClimbing);
		}

		/// <summary>
		/// Entering the state fires the one-shot trigger and sets the bool, while leaving only
		/// clears the bool. GroundFlop, HeftedFlop and Slammed follow the same pattern.
		/// </summary>
		protected override void Hammernado(bool value)
		{
			if (value)
			{
				SetTrigger(AnimationTriggerType.Hammernado);
			}
			SetBool(AnimationBoolType.Hammernado, value);
		}

		protected override void Turn(bool value)
		{
			SetBool(AnimationBoolType.Turn, value);
		}

		protected override void Hit()
		{
			// Hit and Block pass the name constant to the string overload of SetTrigger, which
			// finds the parameter by name instead of through triggerIDLookup.
			SetTrigger(HIT_TRIGGER);
		}

		protected override void Block()
		{
			SetTrigger(BLOCK_TRIGGER);
		}

		protected override void Attack(string trigger)
		{
			// Sets whatever trigger name the Actor supplies, which need not appear in
			// triggerNameLookup.
			SetTrigger(trigger);
		}

		protected override void Windup()
		{
			SetTrigger(AnimationTriggerType.Windup);
		}

		protected override void Lunge()
		{
			SetTrigger(AnimationTriggerType.Lunge);
		}

		protected override void BeginGroundPound()
		{
			// Ground pound start plays the GroundPound trigger from the trigger
			// table.
			SetTrigger(AnimationTriggerType.GroundPound);
		}

		protected override void GroundPoundHit()
		{
			SetTrigger(AnimationTriggerType.GroundPoundHit);
		}

		protected override void JumpAttack()
		{
			SetTrigger(AnimationTriggerType.JumpAttack);
		}

		protected override void Throw()
		{
			SetTrigger(AnimationTriggerType.Throw);
		}

		protected override void Roll()
		{
			SetTrigger(AnimationTriggerType.Roll);
		}

		protected override void Slide()
		{
			SetTrigger(AnimationTriggerType.Slide);
		}

		protected override void Kick()
		{
			SetTrigger(AnimationTriggerType.Kick);
		}

		protected override void Jump()
		{
			SetTrigger(AnimationTriggerType.Jump);
		}

		protected override void Ability()
		{
			SetTrigger(AnimationTriggerType.Ability);
		}

		protected override void GetUp()
		{
			SetTrigger(AnimationTriggerType.Getup);
		}

		protected override void Heft()
		{
			SetTrigger(AnimationTriggerType.Heft);
		}

		protected override void GroundFlop(bool value)
		{
			if (value)
			{
				SetTrigger(AnimationTriggerType.GroundFlop);
			}
			SetBool(AnimationBoolType.Supine, value);
		}

		protected override void InAir(bool value)
		{
			SetBool(AnimationBoolType.InAir, value);
		}

		protected override void HeftedFlop(bool value)
		{
			if (value)
			{
				SetTrigger(AnimationTriggerType.HeftedFlop);
			}
			SetBool(AnimationBoolType.Hefted, value);
		}

		protected override void Slammed(bool value)
		{
			if (value)
			{
				SetTrigger(AnimationTriggerType.Slam);
			}
			SetBool(AnimationBoolType.Slam, value);
		}

		/// <summary>
		/// Deactivating and reactivating the GameObject by default resets its Animators to their
		/// default state. Awake and Start do not run again, so the Actor subscriptions and the
		/// animators array stay in place.
		/// </summary>
		protected override void ResetAnimation()
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Each Set helper writes one parameter to every collected Animator; the indexer throws
		/// KeyNotFoundException if the enum value has no entry in its name table.
		/// </summary>
		private void SetInt(AnimationIntType type, int value)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].SetInteger(intIDLookup[type], value);
			}
		}

		private void SetFloat(AnimationFloatType type, float value)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].SetFloat(floatIDLookup[type], value);
			}
		}

		private void SetBool(AnimationBoolType type, bool value)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].SetBool(boolIDLookup[type], value);
			}
		}

		private void SetTrigger(AnimationTriggerType type)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].SetTrigger(triggerIDLookup[type]);
			}
		}
		private void ResetTrigger(AnimationTriggerType type)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].ResetTrigger(triggerIDLookup[type]);
			}
		}

		/// <summary>
		/// Sets a trigger by its name string on every Animator, for names that are not in the
		/// tables.
		/// </summary>
		private void SetTrigger(string s)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].SetTrigger(s);
			}
		}

		private void ClearTrigger(AnimationTriggerType type)
		{
			for (int i = 0; i < animators.Length; i++)
			{
				animators[i].ResetTrigger(triggerIDLookup[type]);
			}
		}

		private void ClearAllTriggers()
		{
			foreach (var kvp in triggerIDLookup)
			{
				ClearTrigger(kvp.Key);
			}
		}
	}
}
