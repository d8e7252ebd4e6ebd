/*
 * Turns a player's InputHandler events into actor actions such as moving, sprinting, rolling,
 * attacking, kicking and picking things up, and tracks lives and continues. StartSetup fetches the
 * InputHandler from the same GameObject and subscribes every handler, and Destroy unsubscribes the
 * same set. Directional taps feed a double-tap detector. The direction of the last tap and an
 * unscaled-time deadline are kept in fields, and a second matching tap before the deadline starts
 * a sprint (left/right) or a roll (up/down). Global game events stop, exit, roll or laugh the
 * player, and Death spends a life and revives while lives stay at zero or above.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio {
	/// <summary>
	/// Main class that defines a player.
	/// </summary>
	public class Player : Actor {
		#region Public Fields
		#endregion

		#region Private Fields
		[Header("Player")]
		[SerializeField]
		string playerName = null;
		/// <summary>
		/// Sign of the last left/right tap: -1 is left, 1 is right and 0 means no tap yet. The next
		/// tap must have the same sign to count as a double tap.
		/// </summary>
		int lastDPadXAxis = 0;
		/// <summary>
		/// Sign of the last up/down tap. It works like lastDPadXAxis, but for rolls.
		/// </summary>
		int lastDPadYAxis = 0;
		/// <summary>
		/// Last stick direction after confusion inversion. It is stored even while movement is
		/// busy, and sprint and the alternate action read it.
		/// </summary>
		float lastXAxisMove = 0f;
		float lastYAxisMove = 0f;
		/// <summary>
		/// Unscaled-time deadlines of the open sprint and roll double-tap windows. A second tap
		/// only counts while Time.unscaledTime is still below them, so the windows ignore time
		/// scale.
		/// </summary>
		float lastLeftRightDPadTime = 0f;
		float lastUpDownDPadTime = 0f;
		/// <summary>
		/// Base window lengths in seconds, scaled by InputManager multipliers. With a multiplier of
		/// 1, a tap at 10.00 s opens a window that lasts until 10.19 s.
		/// </summary>
		const float SPRINT_WINDOW = 0.19f;
		const float ROLL_WINDOW = 0.19f;
		/// <summary>
		/// Lives restored by Continue. Death revives the player while lives stay at zero or above.
		/// </summary>
		const int DEFAULT_LIVES = 2;
		const float REQ_CHARGE_TIME = 0.3f;
		[Space]
		[SerializeField]
		int lives = DEFAULT_LIVES;
		#endregion

		#region Public Properties
		public string PlayerName { get { return playerName; } }
		public int Lives { get { return lives; } }
		public InputHandler m_InputHandler { get; private set; }
		#endregion

		#region Start/Destroy
		/// <summary>
		/// Players enter each stage by dropping in.
		/// </summary>
		protected override void AwakeSetup() {
			base.AwakeSetup();

			m_EntranceType = EnterStageType.DropIn;
		}

		/// <summary>
		/// Initialises components, damage and attack data itself, then hooks up input. It needs an
		/// InputHandler on the same GameObject, because SetupInputHandler subscribes to it
		/// directly.
		/// </summary>
		protected override void StartSetup() {
			CacheComponents();
			InitializeDamageInfo();
			InitializeAttackData();

			m_InputHandler = GetComponent<InputHandler>();
			SetupInputHandler(m_InputHandler);
		}

		/// <summary>
		/// The add and remove lists must stay paired with the same handler methods, or the player
		/// keeps receiving global events after teardown.
		/// </summary>
		protected override void SubscribeLifetimeEvents(bool shouldSubscribe) {
			base.SubscribeLifetimeEvents(shouldSubscribe);

			if (shouldSubscribe) {
				EventManager.AddGlobalListener<GameOverEvent>(HandleOnGameOver);
				EventManager.AddGlobalListener<GameCompleteEvent>(HandleOnGameComplete);
				EventManager.AddGlobalListener<CalendarSwapEvent>(HandleOnCalendarSwap);
				EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
			}
			else {
				EventManager.RemoveGlobalListener<GameOverEvent>(HandleOnGameOver);
				EventManager.RemoveGlobalListener<GameCompleteEvent>(HandleOnGameComplete);
				EventManager.RemoveGlobalListener<CalendarSwapEvent>(HandleOnCalendarSwap);
				EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnLevelComplete);
			}
		}
        #endregion

        #region Update
        /// <summary>
        /// The Laugh state registered here is the one HandleOnCalendarSwap switches to.
        /// </summary>
        protected override void SetupUniqueFSMStates() {
			base.SetupUniqueFSMStates();

			FSM.AddState(ActionType.Laugh, new State_Laugh());
		}

		// Bound to camera viewport
		protected override void ClampToView() {
			Camera cam = GameCamera.m_Camera;
			if (!cam) return;

			// Directly pulled from https://forum.unity.com/threads/how-to-keep-an-object-within-the-viewport-bounds.505582/#post-3304663
			float dist = cam.transform.InverseTransformPoint(transform.position).z;
			Vector3 posLocal = cam.transform.InverseTransformPoint(transform.position);
			// Both viewport corners are moved half a world unit inward, so the player is kept that
			// far inside the screen edges.
			Vector3 bottomLeft = cam.ViewportToWorldPoint(Vector3.forward * dist) - Vector3.one * -0.5f;
			Vector3 topRight = cam.ViewportToWorldPoint(new Vector3(1, 1, dist)) + Vector3.one * -0.5f;
			// Clamping happens in camera-local space so x and y follow the view axes, while depth
			// is kept unchanged.
			bottomLeft = cam.transform.InverseTransformPoint(bottomLeft);
			topRight = cam.transform.InverseTransformPoint(topRight);
			float newX = Mathf.Clamp(posLocal.x, bottomLeft.x, topRight.x);
			float newY = Mathf.Clamp(posLocal.y, bottomLeft.y, topRight.y);
			m_Rigidbody.position = cam.transform.TransformPoint(new Vector3(newX, newY, posLocal.z));
		}

		/// <summary>
		/// Unsubscribes the input handlers after the base teardown.
		/// </summary>
		protected override void Destroy() {
			base.Destroy();
			CleanupInputHandler(m_InputHandler);
		}

		public override void m_Update(float deltaTime) {
			base.m_Update(deltaTime);
		}

		/// <summary>
		/// Gives visual, sound and sparkle feedback at the player's position.
		/// </summary>
		void PingCharge() {
			m_Avatar.PunchScale(0.1f, Color.yellow);
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.ChipmunkChirp, Position, 1f, 1f);
			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Sparkles, Position + Vector2.up, 1, true);
		}

		#region Event Handlers
		void HandleOnGameOver(GameOverEvent e) {
			// Only Duel mode reacts, by clearing the move input and zeroing velocity. Other modes
			// ignore the event.
			switch (m_GameMode) {
				case GameMode.Duel:
				ClearMoveVector();

				if (m_Rigidbody) {
					m_Rigidbody.velocity = Vector2.zero;
				}

				break;
			}
		}

		/// <summary>
		/// Dead players ignore stage completion. Living ones walk off to the right.
		/// </summary>
		void HandleOnLevelComplete(StageCompleteEvent e) {
			if (!IsAlive) {
				return;
			}

			ChangeState(ActionType.ExitStageRight);
		}

		/// <summary>
		/// Dead players ignore game completion. Living ones switch to a roll.
		/// </summary>
		void HandleOnGameComplete(GameCompleteEvent e) {
			if (!IsAlive) {
				return;
			}

			ChangeState(ActionType.Roll);
		}

		void HandleOnCalendarSwap(GameEvent e) {
			if (IsVisible) {
				ChangeState(ActionType.Laugh);
			}
		}
        #endregion

        #endregion

        #region Execute Movement
        /// <summary>
        /// Sets velocity straight to move, so move is in units per second, and the debug line shows
        /// one fixed step of travel. Without a Rigidbody, the object is translated by the raw
        /// vector instead.
        /// </summary>
        void ExecuteSimpleMove(Vector2 move) {
			Vector2 endPos = Position + move * Time.fixedDeltaTime;
			Debug.DrawLine(Position, endPos, Color.white, 0.1f);

			if(m_Rigidbody) {
				m_Rigidbody.velocity = move;
			} else {
				// Perform simple translate
				transform.Translate(move);
			}
		}

		#endregion

		#region Input Handlers
		/// <summary>
		/// Each subscription here must be mirrored in CleanupInputHandler.
		/// </summary>
		void SetupInputHandler(InputHandler ih) {
			ih.OnAttack += InputHandler_OnAttack;
			ih.OnAttackHold += InputHandler_OnAttackHold;
			ih.OnPowerAttack += InputHandler_OnPowerAttack;
			ih.OnSprint += InputHandler_OnSprint;
			ih.OnSprintHold += InputHandler_OnSprintHold;
			ih.OnJump += InputHandler_OnJump;
			ih.OnAbility += InputHandler_OnSpecial;
			ih.OnAlternateAction += InputHandler_OnAltAction;
			ih.OnMove += InputHandler_OnMove;
			ih.OnLeft += InputHandler_OnLeft;
			ih.OnRight += InputHandler_OnRight;
			ih.OnUp += InputHandler_OnUp;
			ih.OnDown += InputHandler_OnDown;
		}

		void CleanupInputHandler(InputHandler ih) {
			// A missing handler is tolerated here, so teardown still runs.
			if(!ih) return;

			ih.OnAttack -= InputHandler_OnAttack;
			ih.OnAttackHold -= InputHandler_OnAttackHold;
			ih.OnPowerAttack -= InputHandler_OnPowerAttack;
			ih.OnSprint -= InputHandler_OnSprint;
			ih.OnSprintHold -= InputHandler_OnSprintHold;
			ih.OnJump -= InputHandler_OnJump;
			ih.OnAbility -= InputHandler_OnSpecial;
			ih.OnAlternateAction -= InputHandler_OnAltAction;
			ih.OnMove -= InputHandler_OnMove;
			ih.OnLeft -= InputHandler_OnLeft;
			ih.OnRight -= InputHandler_OnRight;
			ih.OnUp -= InputHandler_OnUp;
			ih.OnDown -= InputHandler_OnDown;
		}

		/// <summary>
		/// Confusion flips both axes. The last axes are always stored, but the desired direction
		/// and sprite facing only change when movement is not busy. Sprinting ends whenever the
		/// desired x is about zero.
		/// </summary>
		void InputHandler_OnMove(object sender, EventArgs<Vector2> e) {
			Vector2 direction = IsConfused() ? -e.Value : e.Value;
			lastXAxisMove = direction.x;
			lastYAxisMove = direction.y;

			if(!IsMoveBusy) {
				DesiredMoveDirection = direction;
				UpdateSpriteFlip(DesiredMoveDirection.x);
			}

			if (Mathf.Approximately(DesiredMoveDirection.x, 0f)) {
				IsSprinting = false;
			}
		}

		void InputHandler_OnLeft(object sender, System.EventArgs e) {
			// Taps are ignored while the game is paused. Confusion swaps left with right here and
			// up with down below.
			if (Time.timeScale <= 0f) return;

			if(IsConfused()) {
				ProcessRightInput();
			} else {
				ProcessLeftInput();
			}
		}

		void InputHandler_OnRight(object sender, System.EventArgs e) {
			if (Time.timeScale <= 0f) return;

			if (IsConfused()) {
				ProcessLeftInput();
			} else {
				ProcessRightInput();
			}
		}

		void InputHandler_OnUp(object sender, System.EventArgs e) {
			if (Time.timeScale <= 0f) return;

			if (IsConfused()) {
				ProcessDownInput();
			} else {
				ProcessUpInput();
			}
		}

		void InputHandler_OnDown(object sender, System.EventArgs e) {
			if (Time.timeScale <= 0f) return;

			if (IsConfused()) {
				ProcessUpInput();
			} else {
				ProcessDownInput();
			}
		}

		void InputHandler_OnSprint(object sender, System.EventArgs e) {
			// Sprinting only starts on the ground while the stick has a horizontal component.
			if (IsGrounded && Mathf.Abs(lastXAxisMove) > float.Epsilon) {
				IsSprinting = true;
			}
		}

		void InputHandler_OnSprintHold(object sender, EventArgs<bool> e) {
			// Each hold report with a true value re-applies the sprint under the same conditions.
			if (e.Value && IsGrounded && Mathf.Abs(lastXAxisMove) > float.Epsilon) {
				IsSprinting = true;
			}
		}

		void InputHandler_OnSpecial(object sender, System.EventArgs e) {
			Special();
		}

		void InputHandler_OnAltAction(object sender, System.EventArgs e) {
			// Priority order: drop anything held, then ground-pound if airborne in a high jump,
			// then slide or roll if the stick is pushed, and only then kick or pick up, if nothing
			// was dropped.
			bool hasDropped = false;
			if (IsHefting) {
				DropHeftable();
				DropHeldEnemy();
				hasDropped = true;
			}

			// This check still runs after a drop, so an airborne high jump always ground-pounds
			// and skips the later checks.
			if (IsHighJumping && !IsGrounded) {
				// Preempt roll if jumping
				GroundPound();
				return;
			}

			if (!Mathf.Approximately(lastYAxisMove, 0f) || !Mathf.Approximately(lastXAxisMove, 0f)) {
				// Prioritize roll over kick
				if (IsSprinting) {
					Slide();
				}
				else {
					// The roll goes in the raw stick direction, for example (1, 0) rolls right.
					Roll(new Vector2(lastXAxisMove, lastYAxisMove));
				}
				return;
			}

			if (!hasDropped) {
				// No Inputs + Not holding any objects? Try and kick / catch instead
				if (QueryKickable()) return;
				if (QueryPickup()) return;
			}
		}

		void InputHandler_OnJump(object sender, System.EventArgs e) {
			Jump();
		}

		void InputHandler_OnAttack(object sender, System.EventArgs e) {
			// Holding a heftable turns attack into a toss. Otherwise a sprint becomes a lunge, a
			// grounded kick takes priority, and a plain attack is the fallback.
			if (m_Heftable) {
				StartTossHeftable();
			}
			else {
				if (IsSprinting) {
					Lunge();
				}
				else if (IsGrounded && QueryKickable()) {
					return;
				} else {
					Attack();
				}
			}
		}

		void InputHandler_OnAttackHold(object sender, EventArgs<bool> e) {
		}

		void InputHandler_OnPowerAttack(object sender, System.EventArgs e) {
			// On the ground this is a power attack. In the air it becomes a lunge.
			if (IsGrounded) {
				PowerAttack();
			}
			else {
				Lunge();
			}
		}

		void ProcessUpInput() {
			// A roll needs a second up tap inside the roll window and no open sprint window, so a
			// left/right tap just before it blocks the roll. Any other tap opens a new window and
			// records up.
			if (IsGrounded && !IsSprinting && !IsRollBusy && lastDPadYAxis > 0 && lastUpDownDPadTime > Time.unscaledTime && lastLeftRightDPadTime < Time.unscaledTime) {
				Roll(Vector2.up);
			}
			else {
				ResetRollDoubleTapTimer();

				lastDPadYAxis = 1;
			}
		}

		void ProcessDownInput() {
			// Same as the up case, but for down and rolling down.
			if (IsGrounded && !IsSprinting && !IsRollBusy && lastDPadYAxis < 0 && lastUpDownDPadTime > Time.unscaledTime && lastLeftRightDPadTime < Time.unscaledTime) {
				Roll(Vector2.down);
			}
			else {
				ResetRollDoubleTapTimer();

				lastDPadYAxis = -1;
			}
		}

		void ProcessLeftInput() {
			// Double-tap sprint. Left at 10.00 s opens a window to 10.19 s, and a second left at
			// 10.10 s sprints if the player is grounded and not busy.
			if (IsGrounded && !IsAttackBusy && !IsMoveBusy && lastDPadXAxis < 0 && lastLeftRightDPadTime > Time.unscaledTime) {
				IsSprinting = true;
			}
			else {
				// Any tap that fails the checks, including a first tap or a tap in the other
				// direction, restarts the window and cancels sprinting.
				ResetSprintDoubleTapTimer();

				lastDPadXAxis = -1;
				IsSprinting = false;
			}
		}

		void ProcessRightInput() {
			if (IsGrounded && !IsAttackBusy && !IsMoveBusy && lastDPadXAxis > 0 && lastLeftRightDPadTime > Time.unscaledTime) {
				IsSprinting = true;
			}
			else {
				ResetSprintDoubleTapTimer();

				lastDPadXAxis = 1;
				IsSprinting = false;
			}
		}

		void ResetRollDoubleTapTimer() {
			lastUpDownDPadTime = Time.unscaledTime + (ROLL_WINDOW * InputManager.doubleTapRollWindowMultiplier); // Start new ROLL DOUBLE TAP window
		}

		void ResetSprintDoubleTapTimer() {
			lastLeftRightDPadTime = Time.unscaledTime + (SPRINT_WINDOW * InputManager.doubleTapSprintWindowMultiplier); // Start new SPRINT DOUBLE TAP window
		}
		#endregion

		#region Public Methods
		public override void Jump(float multiplier = 1f) {
			// A jump while slammed or thrown marks the player as bracing for the landing.
			if(IsInState(ActionType.Slammed) || IsInState(ActionType.Thrown)) {
				IsBracingForLanding = true;
			}

			base.Jump(multiplier);
		}

		/// <summary>
		/// health01 is a fraction of max health. With max 10 and 0.55, the target is
		/// RoundToInt(5.5) = 6, so a player at 8 loses 2.
		/// </summary>
		public void SetStats(int lives, float health01, int special) {
			this.lives = lives;
			specialPoints = special;

			int newHealth = Mathf.RoundToInt(GetMaxHealth() * health01);
			if(Health < newHealth) {
				// More health
				ReplenishHealth(newHealth - Health);
			} else if(Health > newHealth) {
				// Less health
				DepleteHealth(Health - newHealth);
			}
		}

		/// <summary>
		/// Spends one shared continue, resets lives, grants one ability point if special is empty,
		/// and revives. It does nothing when no continues are left.
		/// </summary>
		public void Continue() {
			if(ServiceLocator<PlayerProvider>.GetService().Continues <= 0) return;

			ServiceLocator<PlayerProvider>.GetService().RemoveContinue();
			lives = DEFAULT_LIVES; // dOn'T kill me!
			if (specialPoints <= 0) {
				AddAbilityPoint(1);
			}
			Revive();
		}

		/// <summary>
		/// Starting from 2 lives, the first two deaths leave 1 and 0 and revive. The third leaves
		/// -1 and does not revive.
		/// </summary>
		internal override void Death() {
			base.Death();

			lives--;
			if (Lives >= 0) {
				// This is not GameOverEvent, this is just a character respawn
				Revive();
			}
		}

		internal void SetLives(int newLives) {
			lives = newLives;
		}

		/// <summary>
		/// Also queues controller rumble through the RumbleProvider.
		/// </summary>
		public override void Rumble(Vector2 pos, float magnitude, float duration = 0.5f) {
			base.Rumble(pos, magnitude, duration);
			ServiceLocator<RumbleProvider>.GetService().EnqueueRumble(pos, magnitude, duration);
		}
		#endregion
	}//end Player
}//end namespace
