/*
 * A Unity base component for stage objects that fakes a vertical "jump" axis in a 2D scene. Named
 * vertical offsets in a dictionary are summed to lift the sprite renderer above the root
 * transform, while a separately spawned shadow stays at ground level and shrinks and fades with
 * height. Awake caches components, builds the shadow and calls the AwakeSetup hook; the Start
 * coroutine records the start position, runs StartSetup, waits until the end of the frame, runs
 * one update and only then sets isSetup, which gates IsReadyForUpdate. OnEnable and OnDisable
 * register and unregister the entity with EntityManager, FixedUpdate drives the vertical velocity
 * hook, and m_Update is called from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CUDLR;
using UnityEngine;

namespace Briralio
{
	[SelectionBaseAttribute]
	public class Entity : MonoBehaviour, IComparable<Entity>
	{
		/// <summary>
		/// Each construction takes the next value of a shared static counter through
		/// Interlocked.Increment, so IDs start at 1 and rise in creation order; CompareTo sorts by
		/// them.
		/// </summary>
		public Entity () { m_ID = GetUniqueID (); }

		/// <summary>
		/// Front and Behind select a side in GetWidthRelativeToPivot; None and AoE both fall
		/// through to half the width.
		/// </summary>
		public enum AttackDirection { None = 0, Front = 1, Behind = -1, AoE = 2 }

		#region references
		[SerializeField]
		EntityType entityType;
		[SerializeField]
		Vector2 spriteSizeAdjust = Vector2.zero;
		[Header ("Shadow")]
		[SerializeField]
		protected SpriteRenderer shadowPrefab;
		[Space]
		[SerializeField]
		bool shouldUpdateFlip = true;
		[SerializeField]
		float shadowDisappearHeight = 2;
		#endregion

		#region properties
		private static int counter = 0;
		protected GameMode m_GameMode { get { return GameManager.m_GameMode; } }
		protected GameStateType m_GameState { get { return GameManager.m_GameState; } }
		/// <summary>
		/// Stays false until the Start coroutine has finished its one-frame wait and set isSetup.
		/// </summary>
		public virtual bool IsReadyForUpdate { get { return isSetup && enabled; } }
		public int m_ID { get; private set; }
		public EntityType m_EntityType { get { return entityType; } }
		public Avatar m_Avatar { get; private set; }
		public SpriteRenderer m_Renderer { get; private set; }
		public ShadowEnemy m_ShadowEnemy { get; private set; }
		
		public Collider2D m_Collider { get; private set; }
		public Color DefaultColor
		{
			get { return m_Avatar ? m_Avatar.DefaultColor : Color.white; }
		}

		public Color PortraitColor
		{
			get { return m_Avatar ? m_Avatar.PortraitColor : Color.black; }
		}

		public Vector2 ForwardDir
		{
			get
			{
				// ShouldFlip true means the entity faces left.
				return ShouldFlip ? Vector2.left : Vector2.right;
			}
		}

		public int ForwardDirMultiplier
		{
			get { return ShouldFlip ? -1 : 1; }
		}

		public bool IsPlayer { get { return CompareTag ("Player"); } }

		public virtual bool IsAlive { get { return false; } }

		public Vector3 Position3D
		{
			get { return transform.position; }
		}

		public Vector2 Position
		{
			get { return transform.position; }
		}

		public Vector2 Center
		{
			get
			{
				// With no renderer this falls back to GraphicPosition, which in turn falls back to
				// the root Position.
				return m_Renderer != null ? (Vector2)m_Renderer.bounds.center : GraphicPosition;
			}
		}

		public Vector2 GraphicPosition
		{
			get
			{
				return m_Renderer != null ? (Vector2)m_Renderer.transform.position : Position;
			}
		}

		public bool IsGrounded
		{
			// Only the Jump entry is compared, not the summed offsets, against stage ground plus
			// groundLevelAdjust; the entity must also not be moving upward.
			get { return JumpVelocity <= 0 && GetYOffset (OffsetType.Jump) <= m_CurrentGroundLevel; }
		}

		public bool IsGroundedAtStageGroundLevel
		{
			get { return JumpVelocity <= 0 && GetYOffset (OffsetType.Jump) <= StageGroundLevel; }
		}

		/// <summary>
		/// Reads m_Renderer directly, so it needs a renderer to be present.
		/// </summary>
		public virtual bool HasEnteredStage { get { return m_Renderer.sortingLayerID == Layers.Default; } }

		internal virtual bool IsAttackBusy { get { return false; } }

		internal virtual bool IsMoveBusy { get { return false; } }

		internal virtual bool IsRollBusy { get { return false; } }

		internal virtual float AttackJumpReachMultiplier { get { return 1; } }

		protected bool IsFriendlyFire { get { return GameManager.friendlyFire; } }

		public bool IsInView
		{
			get
			{
				if (!Camera.main)
				{
					return false;
				}
				// The viewport test uses open bounds, so a point exactly on a screen edge counts
				// as outside.
				Vector2 p = Camera.main.WorldToViewportPoint (Position);
				return p.x > 0 && p.x < 1 && p.y > 0 && p.y < 1;
			}
		}

		public bool IsVisible
		{
			get
			{
				if (!Camera.main)
				{
					return false;
				}
				// Uses the lifted sprite position, so a jumping entity can have its root in view
				// while its graphic is not.
				Vector2 p = Camera.main.WorldToViewportPoint (GraphicPosition);
				return p.x > 0 && p.x < 1 && p.y > 0 && p.y < 1;
			}
		}

		public Vector3 StartPos3D { get; private set; }

		protected virtual float ShadowInterpolator { get { return 0.3f; } }

		/// <summary>
		/// groundLevelAdjust is set only through AddOffset or ClearOffset with OffsetType.None.
		/// </summary>
		internal float m_CurrentGroundLevel { get { return StageGroundLevel + groundLevelAdjust; } }

		protected float StageGroundLevel { get { return StageManager.GroundLevel; } }

		protected bool ShouldFlip { get; private set; }

		public event EventHandler<EventArgs<bool>> OnSpriteFlip;
		public event EventHandler OnWillDisable;
		public event EventHandler OnJump;
		public event EventHandler OnDropInJump;

		Vector2 spriteSize = Vector2.one;
		protected float GraphicOffset;
		float groundLevelAdjust;
		protected float jumpTimer;
		protected SpriteRenderer shadowInstance;
		Color targetShadowColor;
		Color defaultShadowColor;
		protected Bounds m_RendererBounds;
		#endregion

		#region movement
		/// <summary>
		/// OffsetType.None is never stored here, because AddOffset routes it to groundLevelAdjust;
		/// the stored values are summed by GetYOffset to give the sprite's height.
		/// </summary>
		protected Dictionary<OffsetType, float> offsetDictionary = 
		                                  new Dictionary<OffsetType, float> (new OffsetTypeComparer());

		public Dictionary<OffsetType, float> OffsetDictionary
		{
			get { return offsetDictionary; }
		}

		public float JumpVelocity { get; protected set; }

		protected float JumpAcceleration = GRAVITY;

		protected float Gravity { get { return gravity; } }
		float gravity = GRAVITY;
		#endregion

		#region constants
		/// <summary>
		/// Static, so the console "speed" command changes it for every entity at once.
		/// </summary>
		internal static float BaseUpdateSpeed { get { return baseEntityUpdateSpeed; } }
		protected static readonly Color warningColor = new Color (0.5f, 0.0f, 0.0f, 1);
		protected static readonly Color hurtColor = new Color (1.0f, 0.0f, 0.0f, 1);
		protected static readonly Color healColor = new Color (0.0f, 1.0f, 0.0f, 1);
		protected static readonly Color specialPickupColor = new Color (0.0f, 1.0f, 1.0f, 1);
		/// <summary>
		/// ShakeCamera scales weight by this; for example, a weight of 100 gives a shake magnitude
		/// of 0.5.
		/// </summary>
		public const float WEIGHT_SHAKE_RATIO = 0.005f;
		static float baseEntityUpdateSpeed = 1;
		const float CLASSIC_PLUS_MULTIPLIER = 1.5f;
		const float ONSLAUGHT_ROUND_SPEED_ADD = 0.5f;
		const float DEFAULT_MULTIPLIER = 1.1f;
		internal const float BASE_JUMP_HEIGHT = 0.5f;
		internal const float GRAVITY = -9.8f;
		protected const float JUMP_DELTA_TIME_MULTIPLIER = 1.5f;
		protected const float HALF = 0.5f;
		protected const string ENEMY_TAG = "Enemy";
		private const string LOG_TAG = "Entity";
		#endregion

		#region interfaces

		void OnEnable ()
		{
			// The shadow already exists here if a prefab was set, because Awake runs before
			// OnEnable.
			EntityManager.EnqueueObserver (this);
			if (shadowInstance)
			{
				UpdateShadow ();
			}
			Enable ();
		}

		void OnDisable ()
		{
			//to make sure asynchronous disable calls due to quitting dont do anything
			if (!Application.isPlaying)
			{
				return;
			}
			JumpVelocity = 0;
			// Listeners receive OnWillDisable while the entity is still registered, and before the
			// Disable hook runs.
			EventHandlerExtensions.Fire (OnWillDisable, this, EventArgs.Empty);
			EntityManager.RemoveObserver (this);
			Disable ();
		}

		void FixedUpdate ()
		{
			// Vertical motion runs on the physics step, separately from the m_Update tick.
			UpdateVerticalVelocity (Time.fixedDeltaTime);
		}

		protected float GetGameModeMultiplier ()
		{
			// Players get an extra 1.1 factor. With base speed 1: a ClassicPlus player gets 1 *
			// 1.1 * 1.5 = 1.65, and a non-player in other modes gets 1.1. An Onslaught player
			// after 2 completions gets 1 * 1.1 * 1.1 + 0.5 * 2 = 2.21.
			float preyMultiplier = IsPlayer ? DEFAULT_MULTIPLIER : 1;
			switch (m_GameMode)
			{
			case GameMode.ClassicPlus:
				return BaseUpdateSpeed * preyMultiplier * CLASSIC_PLUS_MULTIPLIER;
			case GameMode.Onslaught:
				return BaseUpdateSpeed * preyMultiplier * DEFAULT_MULTIPLIER +
				               ONSLAUGHT_ROUND_SPEED_ADD * BattleArea_Onslaught.completions;
			default:
				return BaseUpdateSpeed * preyMultiplier * DEFAULT_MULTIPLIER;
			}
		}
		#endregion

		#region main
		/// <summary>
		/// Skips all work while the graphic position is off camera.
		/// </summary>
		public virtual void m_Update (float deltaTime)
		{
			if (IsVisible)
			{
				UpdateEntity (deltaTime);
			}
		}

		protected void UpdateEntity (float deltaTime)
		{
			// Returns early when inactive, when the delta is zero, or when there is no renderer.
			// The stored facing is applied to the sprite before the avatar ticks, and the shadow
			// is updated last.
			if (!isActiveAndEnabled || Mathf.Abs (deltaTime) < float.Epsilon || m_Renderer == null)
			{
				return;
			}
			UpdateSpriteFlip ();
			if (m_Avatar)
			{
				m_Avatar.m_Update (deltaTime);
			}
			UpdateShadow ();
		}

		/// <summary>
		/// The base does nothing, so JumpVelocity only changes over time in subclasses that
		/// override this.
		/// </summary>
		protected virtual void UpdateVerticalVelocity (float deltaTime){}

		protected virtual void Enable (){}

		protected virtual void Disable (){}
		#endregion

		#region lifetime
		void Awake ()
		{
			// GetComponentInChildren also checks this object itself. Reading sprite bounds
			// requires the found renderer to have a sprite assigned.
			SubscribeLifetimeEvents (true);
			m_Avatar = GetComponent<Avatar> ();
			m_Collider = GetComponent<Collider2D> ();
			m_Renderer = GetComponentInChildren<SpriteRenderer> ();
			m_ShadowEnemy = GetComponent<ShadowEnemy> ();
			if (m_Renderer)
			{
				spriteSize = m_Renderer.sprite.bounds.size;
				// A snapshot of the bounds, widened by spriteSizeAdjust.x, that
				// ClosestPointOnBounds later uses instead of the live bounds.
				m_RendererBounds = m_Renderer.bounds;
				m_RendererBounds.size = new Vector3 (m_RendererBounds.size.x + spriteSizeAdjust.x,
				                                        m_RendererBounds.size.y,
				                                        m_RendererBounds.size.z);
			}
			// The shadow is built before AwakeSetup, so subclass setup can rely on shadowInstance.
			SetupShadow ();
			AwakeSetup ();
			if (m_Renderer)
			{
				// The initial facing comes from the flipX value the renderer was authored with.
				UpdateSpriteFlip (m_Renderer.flipX ? -1 : 1);
			}
		}

		protected virtual void AwakeSetup (){ }

		bool isSetup;

		IEnumerator Start ()
		{
			StartPos3D = transform.position;
			StartSetup ();
			yield return YieldUtility.EndOfFrame;
			// After waiting for the end of the frame, one update runs with the fixed delta;
			// isSetup is set only afterwards.
			UpdateEntity (Time.fixedDeltaTime);
			isSetup = true;
		}

		protected virtual void StartSetup ()
		{
			// Places the Jump offset at the current ground level. The avatar is switched on here
			// rather than in Awake.
			PrepareGroundLevel ();
			if (m_Avatar)
			{
				m_Avatar.enabled = true;
			}
		}

		void OnDestroy ()
		{
			SubscribeLifetimeEvents (false);
			// Unregistering again here covers destruction; OnDisable also unregisters.
			EntityManager.RemoveObserver (this);
			Destroy ();
		}

		protected virtual void Destroy (){ }

		protected virtual void SubscribeLifetimeEvents (bool shouldSubscribe)
		{
			if (shouldSubscribe)
			{
				EventManager.AddGlobalListener<StageManagerStartEvent> (HandleOnStageManagerStart);
			} else
			{
				EventManager.RemoveGlobalListener<StageManagerStartEvent> (HandleOnStageManagerStart);
			}
		}

		protected virtual void ScuffleGround ()
		{
			if (!HasEnteredStage)
			{
				return;
			}
			// Dust and sound only play when groundLevelAdjust is effectively zero, i.e. the entity
			// stands on the stage ground; the effect is placed 0.1 below the root.
			if (Mathf.Abs (m_CurrentGroundLevel - StageGroundLevel) < float.Epsilon)
			{
				ServiceLocator<SFXProvider>.GetService ().EnqueueSound (StageManager.m_GroundLandSoundType, Position, 1, 1);
				ServiceLocator<ParticleFXProvider>.GetService ().EnqueueEffect (StageManager.m_GroundLandEffectType,
				                                     Position + Vector2.up * -0.1f, 1, false);
			}
		}

		protected void PrepareGroundLevel ()
		{
			SetToGroundLevel (m_CurrentGroundLevel);
		}

		internal void SetToGroundLevel (float f)
		{
			// The Jump offset is overwritten rather than added to, and the graphic offset is
			// recomputed from all offsets.
			AddOffset (OffsetType.Jump, f);
			GraphicOffset = GetYOffset ();
			if (!m_Renderer)
			{
				return;
			}
			// The renderer's local position is set here only when the renderer is on a separate
			// transform from the root.
			if (m_Renderer.transform != transform)
			{
				m_Renderer.transform.localPosition = new Vector3 (0, GraphicOffset, 0);
			}
		}
		#endregion

		#region movement
		public void Translate (Vector2 moveVector)
		{
			transform.Translate ((Vector3)moveVector, Space.World);
		}

		public virtual void Jump (float multiplier = 1)
		{
			// Multipliers are clamped to 0.1–50. OnJump fires before the velocity changes. With
			// multiplier 1, the height is 0.5, giving sqrt(2 * 9.8 * 0.5) ≈ 3.13.
			multiplier = Mathf.Clamp (multiplier, 0.1f, 50);
			EventHandlerExtensions.Fire (OnJump, this, EventArgs.Empty);
			if (IsGrounded)
			{
				ScuffleGround ();
			}
			JumpVelocity = CalculateJumpVerticalSpeed (BASE_JUMP_HEIGHT * multiplier);
		}

		public void ForceJump (float jumpHeight)
		{
			// Heights of zero or less are ignored entirely, with no event. Unlike Jump, this also
			// re-enables the shadow.
			if (jumpHeight <= 0)
			{
				return;
			}
			jumpHeight = Mathf.Clamp (jumpHeight, 0.1f, 50);
			EventHandlerExtensions.Fire (OnJump, this, EventArgs.Empty);
			if (IsGrounded)
			{
				ScuffleGround ();
			}
			SetShadowEnabled (true);
			JumpVelocity = CalculateJumpVerticalSpeed (jumpHeight);
		}

		internal void UpdateJumpVelocity (float f)
		{
			// Sets the velocity raw, without firing OnJump or any ground effects.
			JumpVelocity = f;
		}

		internal void UpdateJumpVelocityForHeight (float jumpHeight)
		{
			if (jumpHeight <= 0)
			{
				return;
			}
			JumpVelocity = CalculateJumpVerticalSpeed (jumpHeight);
		}

		internal void FireDropInEvent ()
		{
			EventHandlerExtensions.Fire (OnDropInJump, this, EventArgs.Empty);
		}

		protected void FireJumpEvent ()
		{
			EventHandlerExtensions.Fire (OnJump, this, EventArgs.Empty);
		}

		internal virtual void Thrown (Actor thrower)
		{
		}

		protected virtual void ThrownState_Enter ()
		{
			// Gives a half-second timer and a 0.75 height, i.e. sqrt(14.7) ≈ 3.83 upward speed.
			jumpTimer = HALF;
			JumpVelocity = CalculateJumpVerticalSpeed (BASE_JUMP_HEIGHT * 1.5f);
		}

		protected virtual void ThrownState_Update (float deltaTime)
		{
			jumpTimer -= deltaTime;
			// ForwardDir.x is ±1 matching the current facing, so this keeps the facing and only
			// re-raises OnSpriteFlip with a false argument.
			UpdateSpriteFlip (ForwardDir.x);
		}

		protected virtual void ThrownState_Exit (){ }
		protected virtual void LungeState_Enter ()
		{
			jumpTimer = HALF;
			JumpVelocity = CalculateJumpVerticalSpeed (BASE_JUMP_HEIGHT);
		}

		protected virtual void LungeState_Update (float deltaTime)
		{
			jumpTimer -= deltaTime;
			UpdateSpriteFlip (ForwardDir.x);
		}

		protected virtual void LungeState_Exit (){ }

		private void UpdateGraphicOffset ()
		{
			GraphicOffset = GetYOffset ();
			if (m_Renderer)
			{
				m_Renderer.transform.localPosition = new Vector3 (0, GraphicOffset, 0);
			}
		}

		public void AddOffset (OffsetType type, float amount)
		{
			// The None type sets the ground adjust and returns without moving the sprite. Other
			// types replace their entry and then reposition the sprite; for example, Jump 0.3 plus
			// another entry of 0.2 lifts the graphic 0.5.
			if (type == OffsetType.None)
			{
				groundLevelAdjust = amount;
				return;
			}
			if (offsetDictionary.ContainsKey (type))
			{
				offsetDictionary[type] = amount;
			} else
			{
				offsetDictionary.Add (type, amount);
			}
			UpdateGraphicOffset ();
		}

		public void ClearOffset (OffsetType type)
		{
			if (type == OffsetType.None)
			{
				groundLevelAdjust = 0;
			}
			// The sprite is only repositioned when an entry was actually removed.
			if (offsetDictionary.Remove (type))
			{
				UpdateGraphicOffset ();
			}
		}

		internal void CopyOffset (OffsetType type, Entity e)
		{
			// If the other entity lacks the entry, 0 is stored here.
			AddOffset (type, e.GetYOffset (type));
		}
		#endregion

		#region shadow
		void SetupShadow ()
		{
			if (!shadowPrefab)
			{
				return;
			}
			// Keeps the prefab's RGB values; the shadow's full alpha is fixed at 0.5411, and the
			// target alpha starts at 0.
			defaultShadowColor = new Color (shadowPrefab.color.r, shadowPrefab.color.g, shadowPrefab.color.b, 0.5411f);
			targetShadowColor = new Color (shadowPrefab.color.r, shadowPrefab.color.g, shadowPrefab.color.b, 0);
			shadowInstance = Instantiate (shadowPrefab, transform);
		}

		protected void UpdateShadow ()
		{
			if (shadowInstance)
			{
				// Mirrors the renderer's visibility and sorting layer, drawn one order below it.
				// The x position counters the pivot: pivot.x 0.7 gives -0.2, pivot.x 0.5 gives 0.
				// The y position sits at ground level in local space.
				shadowInstance.enabled = m_Renderer.enabled;
				shadowInstance.sortingLayerID = m_Renderer.sortingLayerID;
				shadowInstance.sortingOrder = m_Renderer.sortingOrder - 1;
				shadowInstance.transform.localPosition
					= new Vector2 (-(GetPivotVector ().x - 0.5f), m_CurrentGroundLevel);
				// InverseLerp clamps, so the result is 1 at height 0 and 0 at
				// shadowDisappearHeight or above; a summed offset of 0.5 with the default 2 gives
				// 0.75. The sum includes the Jump entry placed at ground level.
				float interpolant = (1 - Mathf.InverseLerp (0, shadowDisappearHeight, GetYOffset ()));
				shadowInstance.transform.localScale = new Vector3 (GetWidth () * interpolant,
				                                                     interpolant,
				                                                     interpolant);
				if (!HasEnteredStage)
				{
					targetShadowColor.a = 0;
				} else
				{
					// The shadow is never more opaque than the sprite, and stays invisible until
					// the entity has entered the stage.
					targetShadowColor.a = Mathf.Min (defaultShadowColor.a, m_Renderer.color.a) * interpolant;
				}
				shadowInstance.color = targetShadowColor;
			}
		}

		internal void SetShadowEnabled (bool value)
		{
			if (shadowInstance)
			{
				shadowInstance.enabled = value;
			}
		}
		#endregion

		#region feedback
		void HandleOnStageManagerStart (GameEvent e)
		{
			if (m_Avatar)
			{
				m_Avatar.SetMasksEnabled (StageManager.ShouldAlwaysUseMasks);
			}
		}

		internal void FlashColor (Color c)
		{
			m_Avatar.FlashColor (c);
		}

		internal void PunchScale (Color c, float amount = 0.2f)
		{
			m_Avatar.PunchScale (amount, c);
		}

		internal void ShakeCamera (float weight)
		{
			// Non-positive weights queue no shake.
			if (weight > 0)
			{
				EventManager.QueueGlobalEvent (new CameraShakeEvent (this,
				                                                       Position,
				                                                       weight * WEIGHT_SHAKE_RATIO,
				                                                       0.25f,
				                                                       true,
				                                                       0));
			}
		}

		protected void HitEffect ()
		{
			PunchScale (hurtColor);
		}

		protected void SpecialPickupEffect ()
		{
			PunchScale (specialPickupColor);
		}

		protected void HealEffect ()
		{
			PunchScale (healColor);
		}
		#endregion

		#region movement
		public void UpdateSpriteFlip ()
		{
			if (!shouldUpdateFlip)
			{
				return;
			}
			// Only applies the facing already stored by the float overload; this is how flipX
			// actually changes during updates.
			m_Renderer.flipX = ShouldFlip;
		}

		public void UpdateSpriteFlip (float moveX)
		{
			// Near-zero moves keep the current facing. The facing is updated even when
			// shouldUpdateFlip is off; only the event is skipped. When the event is sent, its
			// argument is true only if the facing changed and ShouldFireSpriteFlip passes.
			if (Mathf.Abs (moveX) > float.Epsilon)
			{
				bool willFireFlipEvent = ShouldFlip;
				ShouldFlip = moveX < 0;
				if (shouldUpdateFlip)
				{
					EventHandlerExtensions.Fire (OnSpriteFlip, this, new EventArgs<bool> (willFireFlipEvent != ShouldFlip
					                                                                       && ShouldFireSpriteFlip ()));
				}
			}
		}

		protected virtual bool ShouldFireSpriteFlip ()
		{
			return shouldUpdateFlip && IsGrounded && !IsMoveBusy && IsPlayer && this is Actor;
		}

		internal void SetGravity (float f = GRAVITY)
		{
			gravity = f;
		}

		protected float CalculateJumpVerticalSpeed (float targetJumpHeight)
		{
			// Uses the kinematics relation v = sqrt(2|g|h) with the GRAVITY constant, not the
			// gravity field set by SetGravity.
			return Mathf.Sqrt (-2 * GRAVITY * targetJumpHeight);
		}
		#endregion

		#region utility
		public bool IsNear (Entity e, float range)
		{
			// Tests a box whose vertical half is half the horizontal range; range 2 means within 2
			// in x and 1 in y.
			return Mathf.Abs (e.Position.x - Position.x) <= range
				&& Mathf.Abs (e.Position.y - Position.y) <= range * 0.5f;
		}

		protected virtual bool IsFacing (Vector2 pos)
		{
			return true;
		}

		public virtual bool IsVulnerableToSpecials ()
		{
			// True when alive and passing any one of the three visibility tests.
			return IsAlive && (IsInView || IsVisible || m_Renderer.isVisible);
		}

		public Vector2 ClosestPointOnBounds (Vector2 pos)
		{
			if (m_Renderer)
			{
				// Uses the Awake snapshot, so later sprite or position changes are not reflected.
				return m_RendererBounds.ClosestPoint (pos);
			}
			return Position;
		}

		public virtual bool IsCapableOfBeingThrown ()
		{
			return false;
		}

		internal bool IsOnDesiredSide (Entity e, int sideInt)
		{
			// True when the sign of e's x offset differs from sideInt. Mathf.Sign gives 1 for
			// zero, so with e directly above or to the right, sideInt -1 yields |1 - (-1)| = 2,
			// which is true.
			return Mathf.Abs (Mathf.Sign (e.Position.x - Position.x) - sideInt) > float.Epsilon;
		}

		public float GetYOffset ()
		{
			// An empty dictionary yields 0; otherwise all entries are summed.
			if (offsetDictionary == null || offsetDictionary.Count == 0)
			{
				return 0;
			}
			float result = 0;
			foreach (var item in offsetDictionary)
			{
				result += item.Value;
			}
			return result;
		}

		public float GetYOffset (OffsetType type)
		{
			if (offsetDictionary.Count == 0)
			{
				return 0;
			}
			float result;
			if (offsetDictionary.TryGetValue (type, out result))
			{
				return result;
			}
			return 0;
		}

		public Vector2 GetGraphicTopPoint ()
		{
			return GraphicPosition + Vector2.up * GetHeight ();
		}

		public Vector2 GetGraphicMidPoint ()
		{
			return GraphicPosition + Vector2.up * GetHalfHeight ();
		}

		/// <summary>
		/// Refreshes the cached width from the current sprite and keeps the last known value when
		/// there is no sprite. The adjustment is scaled by the avatar's default scale multiplier.
		/// </summary>
		public virtual float GetWidth ()
		{
			if (m_Renderer)
			{
				Sprite sprite = m_Renderer.sprite;
				if (sprite)
				{
					spriteSize.x = sprite.bounds.size.x;
				}
			}
			return spriteSize.x + spriteSizeAdjust.x * (m_Avatar ? m_Avatar.DefaultScaleMultiplier : 1);
		}

		public float GetHalfWidth ()
		{
			return GetWidth () * HALF;
		}

		internal float GetWidthRelativeToPivot (AttackDirection dir)
		{
			float width = GetWidth ();
			var pivot = GetPivotVector ();

			switch (dir)
			{
			case AttackDirection.Front:
				// Width 2 with pivot.x 0.25 facing right gives Front 1.5 and Behind 0.5; facing
				// left swaps them.
				if (ForwardDirMultiplier > 0)
				{
					return width * (1 - pivot.x);
				}
				return width * pivot.x;
			case AttackDirection.Behind:
				if (ForwardDirMultiplier > 0)
				{
					return width * pivot.x;
				}
				return width * (1 - pivot.x);
			default:
				return GetHalfWidth ();
			}
		}

		/// <summary>
		/// Returns the pivot as a fraction of the rendered bounds, falling back to (0.5, 0). For
		/// example, bounds min x 4, size 2 and position x 5 give 0.5.
		/// </summary>
		protected Vector2 GetPivotVector ()
		{
			//We use bounds to take into account rotations
			if (!m_Renderer || !m_Renderer.sprite)
			{
				return Vector2.right * HALF;
			}
			var bounds = m_Renderer.bounds;

			//Min is the bottom-left of the mesh, not the pivot location of the sprite
			Vector2 min = bounds.min;
			Vector2 size = bounds.size;

			//position includes the graphic offset, we use that for the y instead of transform.position.y
			Vector2 ratio
				= new Vector2 (Position.x, Position.y + GraphicOffset) - min;
			Vector2 result = new Vector2 (ratio.x / size.x, ratio.y / size.y);
			return result;
		}

		public float GetHeight ()
		{
			if (m_Renderer)
			{
				Sprite sprite = m_Renderer.sprite;
				if (sprite)
				{
					spriteSize.y = sprite.bounds.size.y;
				}
			}
			return spriteSize.y + spriteSizeAdjust.y * (m_Avatar ? m_Avatar.DefaultScaleMultiplier : 1);
		}

		public float GetHalfHeight ()
		{
			return GetHeight () * HALF;
		}

		public float GetHeftHeight ()
		{
			// Three quarters of the full height.
			return GetHalfHeight () * 1.5f;
		}

		internal float GetAttackRange (Entity e, AttackDirection dir = AttackDirection.None, float distMultiplier = 1)
		{
			// Adds the target's half width to this entity's own reach, which is 0.1 in the base
			// class.
			return GetAttackRange (dir, distMultiplier) + e.GetHalfWidth ();
		}

		internal virtual float GetAttackRange (AttackDirection dir, float distMultiplier = 1)
		{
			return 0.1f;
		}
		#endregion

		#region console
		[Command ("speed", "sets the entity speed", true)]
		public static void SetEntityUpdateSpeed (string[] args)
		{
			if (args.Length < 1)
			{
				CUDLR.Console.Log ("expected : object print <float>");
				return;
			}
			float speed;
			// An unparsable argument leaves speed at 0, which becomes the base speed.
			float.TryParse (args[0], out speed);
			baseEntityUpdateSpeed = speed;
			CUDLR.Console.Log ("Base entity update speed now " + BaseUpdateSpeed);
		}
		#endregion

		static int GetUniqueID ()
		{
			return Interlocked.Increment (ref counter);
		}

		protected static ILogger m_Logger = new Logger (Debug.unityLogger);
		public int CompareTo (Entity other)
		{
			// Orders entities by creation sequence.
			return m_ID.CompareTo (other.m_ID);
		}

		void OnDrawGizmos ()
		{
			DrawGizmos ();
		}

		/// <summary>
		/// The part before the isPlaying check also draws in the editor; the ground, offset and
		/// velocity lines need play mode.
		/// </summary>
		protected virtual void DrawGizmos ()
		{
			//RootPosition
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere (Position, 0.1f);

			//graphicOffsetPosition
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere (GraphicPosition, 0.1f);

			//forward and backwards lines.
			Gizmos.color = Color.black;
			Gizmos.color = Color.green;
			Gizmos.DrawLine (Position, Position + ForwardDirMultiplier * Vector2.right * GetWidthRelativeToPivot (AttackDirection.Front));
			Gizmos.color = Color.red;
			Gizmos.DrawLine (Position, Position + -ForwardDirMultiplier * Vector2.right * GetWidthRelativeToPivot (AttackDirection.Behind));

			//Clipping area.
			Gizmos.color = Color.black;
			Gizmos.DrawWireCube (Position + Vector2.up * GetHeight () * 0.5f, new Vector3 (GetWidth (), GetHeight ()));

			if (!Application.isPlaying)
			{
				return;
			}

			//Ground to graphic offset line
			Gizmos.color = IsGrounded ? Color.white : Color.yellow;
			Gizmos.DrawLine (Position, GraphicPosition);

			//Stage ground level line
			Gizmos.color = m_CurrentGroundLevel == StageGroundLevel ? Color.white : Color.red;
			Gizmos.DrawLine (GraphicPosition, new Vector2 (GraphicPosition.x, m_CurrentGroundLevel));

			//Velocity Line
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine (Position, Position + Vector2.up * JumpVelocity);
		}
	}

	/// <summary>
	/// Compares OffsetType values directly and hashes their integer value, for the offset
	/// dictionary.
	/// </summary>
	public class OffsetTypeComparer : IEqualityComparer<OffsetType>
	{
		public bool Equals (OffsetType b1, OffsetType b2)
		{
			return b1 == b2;
		}

		public int GetHashCode (OffsetType bx)
		{
			return ((int)bx).GetHashCode ();
		}
	}
}
