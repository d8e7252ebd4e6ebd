/*
 * Backs the abstract input properties with an InControl PlayerActions set bound to one assigned
 * InputDevice. SetInputDevice or SetArcadeInputDevice replaces the action set and raises the
 * assigned or expunged events, and until an action set exists m_Update does nothing. Each button
 * getter reads its bound action, except when the bound device has an unknown layout; then it reads
 * fixed raw button controls from Device instead. Left-stick dead zones are reconfigured whenever a
 * device attaches or is assigned, and whenever the cursor lock state changes. A detached device
 * mutes input briefly through SkipFrame.
 */
using InControl;
using UnityEngine;

namespace Briralio
{
    public class InputHandler_InControl : InputHandler
    {
        [SerializeField]
        private bool shouldDisplayBindingUI;
        public InputDevice Device { get; private set; }
        
        /// <summary>
        /// Null until Start or a device assignment creates it; most getters return false and
        /// MoveVector returns zero while it is null.
        /// </summary>
        private PlayerActions playerActions;
        /// <summary>
        /// Last bindings string written to or read from PlayerPrefs.
        /// </summary>
        private string saveData;
        private const string DESKTOP = "Desktop";
        private const string DESKTOP1 = "Desktop1";
        private const string DESKTOP2 = "Desktop2";
        private static DeadZoneFunc cc;

        private void Awake()
        {
            // These events are static, so OnDestroy removes the same handlers; otherwise the
            // destroyed handler would keep receiving them.
            CursorProvider.OnCursorStateChangeGlobal += CursorProvider_OnCursorStateChangeGlobal;
            InControl.InputManager.OnDeviceAttached += InputManager_OnDeviceAttached;
            InControl.InputManager.OnDeviceDetached += InputManager_OnDeviceDetached;
            
            AwakeSetup();
        }

        /// <summary>
        /// Empty hook run at the end of Awake, after the subscriptions are in place.
        /// </summary>
        protected virtual void AwakeSetup()
        {
            
        }

        private void Start()
        {
	        // Configures every device already attached, since the attach event covers only devices
	        // that arrive later.
	        foreach (var device in InControl.InputManager.Devices)
	        {
                UpdateDeadZone(device);
	        }
	        
            // If no device was assigned before Start, default bindings are created so the handler
            // responds to whatever device is active.
            if (playerActions == null)
            {
                playerActions = PlayerActions.CreateWithDefaultBindings();
                UpdateDeadZone(playerActions.ActiveDevice);
            }
        }

        private void OnDestroy()
        {
            InControl.InputManager.OnDeviceAttached -= InputManager_OnDeviceAttached;
            InControl.InputManager.OnDeviceDetached -= InputManager_OnDeviceDetached;
            
            CursorProvider.OnCursorStateChangeGlobal -= CursorProvider_OnCursorStateChangeGlobal;
            
            if (playerActions != null)
            {
                // Disabled before being destroyed, the same order SetInputDevice uses.
                playerActions.Enabled = false;
                playerActions.Destroy();
            }
        }

        public override void m_Update(float deltaTime)
        {
            // Without an action set nothing is processed, including the base join-delay countdown.
            if (playerActions == null)return;
            
            base.m_Update(deltaTime);
        }

        protected override void SkipFrame()
        {
            base.SkipFrame();
            // Clears the action set's state in addition to the base reset.
            if (playerActions != null)playerActions.ClearInputState();
        }

        private void InputManager_OnDeviceAttached(InputDevice obj)
        {
            UpdateDeadZone(obj);
        }
        
        /// <summary>
        /// Any device detaching, not only the assigned one, mutes this handler for the join delay.
        /// </summary>
        private void InputManager_OnDeviceDetached(InputDevice obj)
        {
	        SkipFrame();
        }

        private void CursorProvider_OnCursorStateChangeGlobal(object sender, System.EventArgs e)
        {
            // Only the assigned Device is reconfigured; UpdateDeadZone ignores it when unset.
            UpdateDeadZone(Device);
        }

        public override void Rumble(Vector2 pos, float magnitude, float duration)
        {
            // Rumble is addressed by the device's position in InControl's device list; when Device
            // isn't in that list, for example when unset, nothing happens.
            int deviceIndex = InControl.InputManager.Devices.IndexOf(Device);
            if (deviceIndex < 0)return;
            ServiceLocator<RumbleProvider>.GetService().Rumble(deviceIndex, magnitude, duration);
        }

        private void UpdateDeadZone(InputDevice inputDevice)
        {
	        // Null and InControl's placeholder device have no stick to configure.
	        if (inputDevice == null || inputDevice == InputDevice.Null)return;
            inputDevice.LeftStick.DeadZoneFunc = ScaledRadial;
            // With the cursor locked or confined the lower dead zone is larger. A stick at length
            // 0.4 reads as zero there, but otherwise ScaledRadial turns it into (0.4 - 0.3333) /
            // 0.6667 ≈ 0.1. The upper bound of 0.99 is the same in both cases.
            switch (CursorProvider.GetLockState())
            {
                case CursorProvider.LockState.Locked:
                case CursorProvider.LockState.Confined:
                    inputDevice.LeftStick.UpperDeadZone = 0.99f;
                    inputDevice.LeftStick.LowerDeadZone = 0.5f;
                    break;
                default:
                    inputDevice.LeftStick.UpperDeadZone = 0.99f;
                    inputDevice.LeftStick.LowerDeadZone = 0.33333334f;
                    break;
            }
        }

        public void SetInputDevice(InputDevice inputDevice)
        {
            // Restarting the join delay means the next 24 updates fire nothing, including for the
            // press that assigned the device.
            ResetJoinTimer();
            // The old action set is disabled and destroyed first, so unassigning leaves
            // playerActions null and m_Update idle.
            if (playerActions != null)
            {
                playerActions.Enabled = false;
                playerActions.Destroy();
                playerActions = null;
            }
			
            Device = inputDevice;
            if (inputDevice == null || inputDevice == InputDevice.Null)
            {
                FireDeviceExpunged();
                return;
            }

            // The device named "Desktop" gets desktop bindings; every other device gets controller
            // bindings.
            if (Device.Name == DESKTOP)
            {
                playerActions = PlayerActions.CreateWithDefaultDesktopBindings();    
            }
            else
            {
                playerActions = PlayerActions.CreateWithDefaultControllerBindings();
            }
            
            
            UpdateDeadZone(Device);
            // The device is bound and its dead zones are set before the assigned events fire, so
            // listeners see a ready handler.
            playerActions.Device = inputDevice;
            FireDeviceAssigned();
        }

        public void SetArcadeInputDevice(InputDevice inputDevice, int index)
        {
            // Unlike SetInputDevice, this path doesn't restart the join delay or reconfigure dead
            // zones, and it treats only null, not InputDevice.Null, as unassignment; index selects
            // the arcade binding set.
            if (playerActions != null)playerActions.Destroy();
            playerActions = null;
			
            Device = inputDevice;
            if (inputDevice == null)
            {
                FireDeviceExpunged();
                return;
            }
            playerActions = PlayerActions.CreateWithDefaultArcadeBindings(index);
            playerActions.Device = inputDevice;
            FireDeviceAssigned();
        }
        
        private void SaveBindings()
        {
            // Requires an action set; the serialized bindings go into PlayerPrefs under the key
            // "Bindings".
            saveData = playerActions.Save();
            PlayerPrefs.SetString("Bindings", saveData);
        }

        private void LoadBindings()
        {
            // Does nothing when no bindings were ever saved; otherwise playerActions must already
            // exist.
            if (PlayerPrefs.HasKey("Bindings"))
            {
                saveData = PlayerPrefs.GetString("Bindings");
                playerActions.Load(saveData);
            }
        }

        private void OnApplicationQuit()
        {
            
        }
        
        public override bool HasInputDevice
        {
	        get
	        {
		        // A device counts only when it is set and isn't InControl's placeholder. A device
		        // not named "Desktop" also needs at least one attached InControl device, so it
		        // reports false once every device is gone.
		        return (Device != null && Device != InputDevice.Null && !(Device.Name != DESKTOP && InControl.InputManager.Devices.Count <= 0));
	        }
        }
        
        protected override bool MenuButton
        {
	        get
	        {
		        // Every button getter follows this pattern. With a device, an unknown-layout bound
		        // device is read from a raw control on Device and any other device through the
		        // action. With no device, the action alone is read. With a device but no action
		        // set, the result is false.
		        if (HasInputDevice)
		        {
			        if (playerActions != null)
			        {
				        return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Back).WasPressed : playerActions.Menu.WasPressed);
			        }
		        }
		        else if (playerActions != null)
		        {
			        return playerActions.Menu.WasPressed;
		        }

		        return false;
	        }
        }

        protected override bool AttackButton
        {
	        get
	        {
		        if (HasInputDevice)
		        {
			        if (playerActions != null)
			        {
				        // On unknown layouts Button6 serves both attack and cancel, so one press
				        // raises OnCancel and, when time is running, OnAttack in the same update.
				        return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button6).WasPressed : playerActions.Attack.WasPressed);
			        }
		        }
		        else if (playerActions != null)
		        {
			        return playerActions.Attack.WasPressed;
		        }

		        return false;
	        }
        }

        protected override bool AttackButtonHeld
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button6).IsPressed : playerActions.Attack.IsPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Attack.IsPressed;
				}

				return false;
			}
		}

        protected override bool JumpButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button4).WasPressed : playerActions.Jump.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Jump.WasPressed;
				}

				return false;
			}
		}

        protected override bool AbilityButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button7).WasPressed : playerActions.Special.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Special.WasPressed;
				}

				return false;
			}
        }

        protected override bool AlternateActionButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						// Button5 is shared with ConfirmButton, so on unknown layouts one press
						// raises OnConfirm and, when time is running, OnAlternateAction too.
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button5).WasPressed : playerActions.AlternateAction.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.AlternateAction.WasPressed;
				}

				return false;
			}
        }
        
        protected override bool ConfirmButton
        {
            get
            {
	            if (HasInputDevice)
	            {
		            if (playerActions != null)
		            {
			            return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button5).WasPressed : playerActions.Confirm.WasPressed);
		            }
	            }
	            else if (playerActions != null)
	            {
		            return playerActions.Confirm.WasPressed;
	            }

	            return false;
            }
        }

        protected override bool CancelButton
        {
            get
            {
	            if (HasInputDevice)
	            {
		            if (playerActions != null)
		            {
			            return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button6).WasPressed : playerActions.Cancel.WasPressed);
		            }
	            }
	            else if (playerActions != null)
	            {
		            return playerActions.Cancel.WasPressed;
	            }

	            return false;
            }
        }

        protected override bool SprintButton
        {
	        get
	        {
		        if (HasInputDevice)
		        {
			        if (playerActions != null)
			        {
				        // Unknown layouts accept either bumper for sprint.
				        return (playerActions.Device.IsUnknown
					        ? Device.LeftBumper.WasPressed || Device.RightBumper.WasPressed
					        : playerActions.Sprint.WasPressed);
			        }
		        }
		        else if (playerActions != null)
		        {
			        return playerActions.Sprint.WasPressed;
		        }

		        return false;
	        }
        }

        protected override bool SprintButtonHeld
        {
	        get
	        {
		        if (HasInputDevice)
		        {
			        if (playerActions != null)
			        {
				        return (playerActions.Device.IsUnknown
					        ? Device.LeftBumper.IsPressed || Device.RightBumper.IsPressed
					        : playerActions.Sprint.IsPressed);
			        }
		        }
		        else if (playerActions != null)
		        {
			        return playerActions.Sprint.IsPressed;
		        }

		        return false;
	        }
        }

        /// <summary>
        /// Stick-direction presses come only from the action set, with no unknown-layout fallback
        /// or device check.
        /// </summary>
        protected override bool LeftJoyLeft => playerActions != null && playerActions.LeftJoy.WasPressed;
        protected override bool LeftJoyRight => playerActions != null && playerActions.RightJoy.WasPressed;

        protected override bool LeftButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						// Unknown layouts map Button0 to Button3 onto up, down, left and right,
						// the same mapping GetUnkownDeviceMove uses.
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button2).WasPressed : playerActions.Left.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Left.WasPressed;
				}

				return false;
			}
		}

        protected override bool RightButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button3).WasPressed : playerActions.Right.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Right.WasPressed;
				}

				return false;
			}
		}

        protected override bool UpButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button0).WasPressed : playerActions.Up.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Up.WasPressed;
				}

				return false;
			}
		}

        protected override bool DownButton
		{
			get
			{
				if (HasInputDevice)
				{
					if (playerActions != null)
					{
						return (playerActions.Device.IsUnknown ? Device.GetControl(InputControlType.Button1).WasPressed : playerActions.Down.WasPressed);
					}
				}
				else if (playerActions != null)
				{
					return playerActions.Down.WasPressed;
				}

				return false;
			}
		}

        protected override bool PageLeftButton
        {
            get
            {
	            if (HasInputDevice)
	            {
		            if (playerActions != null)
		            {
			            // On unknown layouts the bumpers both page and sprint, so one bumper press
			            // can raise a page event and, when time is running, a sprint event in the
			            // same update.
			            return (playerActions.Device.IsUnknown ? Device.LeftBumper.WasPressed : playerActions.PageLeft.WasPressed);
		            }
	            }
	            else if (playerActions != null)
	            {
		            return playerActions.PageLeft.WasPressed;
	            }

	            return false;
            }
        }

        protected override bool PageRightButton
        {
            get
            {
	            if (HasInputDevice)
	            {
		            if (playerActions != null)
		            {
			            return (playerActions.Device.IsUnknown ? Device.RightBumper.WasPressed : playerActions.PageRight.WasPressed);
		            }
	            }
	            else if (playerActions != null)
	            {
		            return playerActions.PageRight.WasPressed;
	            }

	            return false;
            }
        }

        /// <summary>
        /// Uses IsPressed rather than WasPressed, so OnCheat fires on every update while the button
        /// is held.
        /// </summary>
        protected override bool CheatButton =>
	        playerActions != null && playerActions.Cheat.IsPressed;

        protected override Vector2 MoveVector
        {
            get
            {
                if (playerActions == null)return Vector2.zero;
                // Unknown layouts use the digital vector built from raw buttons; everything else,
                // including the no-device case, uses GetMove.
                return (HasInputDevice && playerActions.Device.IsUnknown ? GetUnkownDeviceMove(Device) : GetMove());
            }
        }

        protected Vector2 GetMove()
        {
            // The stick action wins only when it is both longer and updated on a later tick than
            // the other move action. Move (0.3, 0) at tick 10 with MoveJoy (0.8, 0) at tick 12
            // gives (0.8, 0), but with MoveJoy at tick 9 it gives (0.3, 0).
            return playerActions.MoveJoy.Value.SqrMagnitude() > playerActions.Move.Value.SqrMagnitude() && playerActions.MoveJoy.UpdateTick > playerActions.Move.UpdateTick ? playerActions.MoveJoy.Value : playerActions.Move.Value;
        }

        protected Vector2 GetUnkownDeviceMove(InputDevice inputDevice)
        {
	        // Each axis is -1, 0 or 1, and opposite buttons cancel; a diagonal gives (1, 1), with
	        // length about 1.41 and no clamping.
	        var retValue = Vector2.zero;
	        retValue.y += inputDevice.GetControl(InputControlType.Button0).IsPressed ? 1 : 0;
	        retValue.y -= inputDevice.GetControl(InputControlType.Button1).IsPressed ? 1 : 0;
	        retValue.x -= inputDevice.GetControl(InputControlType.Button2).IsPressed ? 1 : 0;
	        retValue.x += inputDevice.GetControl(InputControlType.Button3).IsPressed ? 1 : 0;
	        
	        return retValue;
        }
	}
}
