/*
 * Turns per-update button and stick polling into C# events for one player's input source. Concrete
 * subclasses supply the abstract button properties and the move vector, and m_Update reads them in
 * a fixed order and raises the matching events. A handler registers itself with InputManager while
 * enabled and unregisters when disabled. Menu and direction events are handled before the pause
 * check, so they still fire when deltaTime is zero or time is stopped, while movement, sprint,
 * hold and action events do not. ResetJoinTimer and SkipFrame mute all processing for a fixed
 * number of updates.
 */
using System;
using UnityEngine;

namespace Briralio
{
	public abstract class InputHandler : MonoBehaviour
	{
        /// <summary>
        /// Updates still to skip before any input is processed; set by ResetJoinTimer and counted
        /// down by m_Update.
        /// </summary>
        private int joinFrameTimer;
        /// <summary>
        /// Counted in calls to m_Update, not in seconds.
        /// </summary>
        private const int JOIN_FRAME_DELAY = 24;

        protected abstract bool MenuButton { get; }
		protected abstract bool AttackButton { get; }
		protected abstract bool AttackButtonHeld { get; }
        protected abstract bool JumpButton { get; }
        protected abstract bool AbilityButton { get; }
		protected abstract bool AlternateActionButton { get; }
        protected abstract bool ConfirmButton { get; }
        protected abstract bool CancelButton { get; }
        protected abstract bool SprintButton { get; }
        protected abstract bool SprintButtonHeld { get; }
        protected abstract bool LeftButton { get; }
		protected abstract bool RightButton { get; }
		protected abstract bool UpButton { get; }
		protected abstract bool DownButton { get; }
        protected abstract bool LeftJoyLeft { get; }
        protected abstract bool LeftJoyRight { get; }
        protected abstract bool PageLeftButton { get; }
        protected abstract bool PageRightButton { get; }
        
        protected abstract bool CheatButton { get; }

        protected abstract Vector2 MoveVector { get; } 
        
        public virtual bool HasInputDevice => true;
        
        public event EventHandler OnDeviceAssigned;
        public event EventHandler OnDeviceExpunged;
		public event EventHandler OnConfirm;
		public event EventHandler OnCancel;
		public event EventHandler OnAttack;
		public event EventHandler OnPowerAttack;
		public event EventHandler OnJump;
        public event EventHandler OnAbility;
		public event EventHandler OnAlternateAction;
		public event EventHandler OnSprint;
		public event EventHandler OnLeft;
		public event EventHandler OnRight;
		public event EventHandler OnUp;
		public event EventHandler OnDown;
        public event EventHandler OnPageLeft;
        public event EventHandler OnPageRight;
        public event EventHandler OnCheat;
        public event EventHandler<EventArgs<bool>> OnAttackHold;
        public event EventHandler<EventArgs<bool>> OnSprintHold;
        public event EventHandler<EventArgs<Vector2>> OnMove;
        
		protected SceneID SceneID => SceneManager.GetCurrentSceneID();
		
		/// <summary>
		/// One argument object reused for every OnMove, so moving doesn't allocate a new one each
		/// update.
		/// </summary>
		private EventArgs<Vector2> vArgs = new EventArgs<Vector2>();

        protected InputHandler(){}
		
		private void OnEnable()
		{
			InputManager.AddHandler(this);
		}

		private void OnDisable()
		{
			InputManager.RemoveHandler(this);
		}

        public virtual void m_Update(float deltaTime)
        {
            // While the join delay runs, each call only counts it down: after ResetJoinTimer the
            // next 24 calls fire no events at all, and the 25th processes input.
            if (joinFrameTimer > 0)
            {
                joinFrameTimer--;
                return;
            }
            // Fires on every update the property reports true, ahead of all other input.
            if (CheatButton)OnCheat.Fire(this, EventArgs.Empty);
            
            // Menu and direction events run before the pause checks below, so menus stay navigable
            // with time stopped.
            ProcessMenuInput();
            
            if(ProcessMoveInput());
            
            // From here on nothing fires when the frame has no elapsed time or the game is paused.
            if (Mathf.Abs(deltaTime) < float.Epsilon)return;
            
            if(Time.timeScale <= 0f)return;
            
            vArgs.SetValue(MoveVector);
            OnMove.Fire(this, vArgs);
            
            if(SprintButton)OnSprint.Fire(this, EventArgs.Empty);
            
            // Hold states are sent every update, true or false, so listeners see a release as well
            // as a press.
            OnSprintHold.Fire(this, new EventArgs<bool>(SprintButtonHeld));
            
            OnAttackHold.Fire(this, new EventArgs<bool>(AttackButtonHeld));
            
            ProcessActionsInput();
        }

        protected virtual void SkipFrame()
        {
	        // Unity's ResetInputAxes zeroes axes and button states for the rest of the frame, and
	        // the join delay then mutes this handler for the following updates.
	        Input.ResetInputAxes();
            ResetJoinTimer();
        }
        
		private bool ProcessActionsInput()
		{
			// Ability, then alternate action, take priority: either one ends the method, so attack
			// and jump aren't read that update.
			if (AbilityButton)
			{
				OnAbility.Fire(this, EventArgs.Empty);
				return true;
			}
			
			if (AlternateActionButton)
			{
				OnAlternateAction.Fire(this, EventArgs.Empty);
				return true;
			}

			bool hitAction = false;
			bool jumpAction = false;
			if (JumpButton)jumpAction = true;
			if (AttackButton)hitAction = true;
			// Attack and jump can both fire in the same update; a jump pressed while attack is
			// held becomes a power attack instead of a jump.
			if(hitAction)OnAttack.Fire(this, EventArgs.Empty);
			if (jumpAction)
			{
				if(AttackButtonHeld)OnPowerAttack.Fire(this, EventArgs.Empty);
                else OnJump.Fire(this, EventArgs.Empty);
			}

			return hitAction || jumpAction;
		}

		private bool ProcessMoveInput()
		{
			bool retValue = false;
            // Unlike menu input, every pressed direction fires, so up and left together raise both
            // OnUp and OnLeft.
            if (LeftButton || LeftJoyLeft)
            {
	            OnLeft.Fire(this, EventArgs.Empty);
	            retValue = true;
            }

            if (RightButton || LeftJoyRight)
            {
	            OnRight.Fire(this, EventArgs.Empty);
	            retValue = true;
            }

            if (UpButton)
            {
	            OnUp.Fire(this, EventArgs.Empty);
	            retValue = true;
            }

            if (DownButton)
            {
	            OnDown.Fire(this, EventArgs.Empty);
	            retValue = true;
            }

            return retValue;
		}

		private bool ProcessMenuInput()
		{
			// Only the first match fires, in the order confirm, cancel, menu, page left, page
			// right; confirm and cancel pressed together raise only OnConfirm.
			if (ConfirmButton)
			{
				OnConfirm.Fire(this, EventArgs.Empty);
				return true;
			}
			
			if (CancelButton)
			{
				OnCancel.Fire(this, EventArgs.Empty);
				return true;
			}

			if (MenuButton)
			{
				ExecuteMenuButtonPress();
                return true;
			}

            if (PageLeftButton)
            {
                OnPageLeft.Fire(this, EventArgs.Empty);
                return true;
            }

            if (PageRightButton)
            {
                OnPageRight.Fire(this, EventArgs.Empty);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hook for subclasses; the base raises no event of its own for a menu press.
        /// </summary>
        protected virtual void ExecuteMenuButtonPress()
        {
            
        }

        /// <summary>
        /// The local event is raised first, then a global event is queued for listeners outside
        /// this object.
        /// </summary>
        protected void FireDeviceAssigned()
        {
	        OnDeviceAssigned.Fire(this, EventArgs.Empty);
	        EventManager.QueueGlobalEvent(new AssignInputDeviceEvent(this, 0f));
        }

        protected void FireDeviceExpunged()
        {
	        OnDeviceExpunged.Fire(this, EventArgs.Empty);
	        EventManager.QueueGlobalEvent(new UnassignInputDeviceEvent(this, 0f));
        }

        protected void ResetJoinTimer()
        {
            // Restarts the full delay even when one is already running.
            joinFrameTimer = JOIN_FRAME_DELAY;
        }
		
		/// <summary>
		/// Radial dead zone. Inputs shorter than lowerDeadZone become zero, and longer ones are
		/// rescaled so lengths from lowerDeadZone to 1 map onto 0 to 1. Inputs longer than
		/// upperDeadZone snap to unit length. With 1/3 and 0.99, (0.5, 0) has length 0.5 and
		/// becomes (0.5 - 1/3) / (2/3) = 0.25, giving (0.25, 0); (0.2, 0) gives zero; (1, 0)
		/// exceeds 0.99 and returns (1, 0).
		/// </summary>
		public static Vector2 ScaledRadial(float x, float y, float lowerDeadZone, float upperDeadZone)
		{
			var v = new Vector2(x, y);
			if (v.magnitude < lowerDeadZone) {
				v = Vector2.zero;
			} else {
				v = v.normalized * ((v.magnitude - lowerDeadZone) / (1.0f - lowerDeadZone));
			}
			
			float mag = Mathf.Sqrt(x * x + y * y); 
			var normVec = new Vector2(x / mag, y / mag);
			if (mag > upperDeadZone) return normVec;
			return v;
		}

		/// <summary>
		/// Does nothing here; subclasses that can drive vibration override it.
		/// </summary>
		public virtual void Rumble(Vector2 pos, float magnitude, float duration)
		{
		}
    }
}
