/*
 * Reads navigation, menu, confirm, cancel and paging from the keyboard and from every attached
 * InControl device, not only the assigned one, so any controller can drive menus. Actions,
 * movement and sprint still come from the inherited bound action set. A menu press also queues a
 * global menu-toggle event.
 */
using InControl;
using UnityEngine;

namespace Briralio
{
	public class InputHandler_InControl_AllDevices : InputHandler_InControl
	{
		protected override void ExecuteMenuButtonPress()
		{
			base.ExecuteMenuButtonPress();
			// Queued every time ProcessMenuInput matches the menu button.
			EventManager.QueueGlobalEvent(new MenuToggleEvent(this, 0f));
		}

		protected override bool UpButton
		{
			get
			{
				if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
				{
					return true;
				}
				foreach (var device in InControl.InputManager.Devices)
				{
					// An unknown-layout device is read from its raw button only; later devices are
					// still checked.
					if (device.IsUnknown){ if (device.GetControl(InputControlType.Button0).WasPressed)return true; continue; }
					// WasRepeated lets a held stick direction keep producing presses, so holding
					// it scrolls; the d-pad counts only fresh presses.
					if (device.DPadUp.WasPressed || device.LeftStick.Up.WasRepeated || device.LeftStick.Up.WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}

		protected override bool DownButton
		{
			get
			{
				if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
				{
					return true;
				}
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.IsUnknown){ if (device.GetControl(InputControlType.Button1).WasPressed)return true; continue; }
					if (device.DPadDown.WasPressed || device.LeftStick.Down.WasRepeated || device.LeftStick.Down.WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}

		protected override bool LeftButton
		{
			get
			{
				if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
				{
					return true;
				}
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.IsUnknown){ if (device.GetControl(InputControlType.Button2).WasPressed)return true; continue; }
					if (device.DPadLeft.WasPressed || device.LeftStick.Left.WasRepeated || device.LeftStick.Left.WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}

		protected override bool RightButton
		{
			get
			{
				if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
				{
					return true;
				}
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.IsUnknown){ if (device.GetControl(InputControlType.Button3).WasPressed)return true; continue; }
					if (device.DPadRight.WasPressed || device.LeftStick.Right.WasRepeated || device.LeftStick.Right.WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}

		protected override bool MenuButton
		{
			get
			{
				// Escape counts as menu here, but in Title and PlayerSelect CancelButton also
				// accepts Escape, and ProcessMenuInput checks cancel first, so Escape raises
				// OnCancel in those scenes.
				if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))return true;
				foreach (var device in InControl.InputManager.Devices)
				{
					// Only the first device whose Command was pressed decides. If any player using
					// that device has no m_Player or a dead one, the press is refused; a device
					// owned by a live player or by no player opens the menu.
					if (device.Command.WasPressed)
					{
						foreach (var playerObject in ServiceLocator<PlayerProvider>.GetService().Players)
						{
							if (playerObject.inputDevice == device)
							{
								if (!playerObject.m_Player || !playerObject.m_Player.IsAlive)
								{
									return false;
								}
							}
						}

						return true;
					}
				}
				return false;
			}
		}

		protected override bool ConfirmButton
		{
			get
			{
				if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
				{
					return true;
				}

				// Any device's confirm control counts, in every scene.
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.GetConfirmControl().WasPressed)
					{
						switch (SceneID)
						{
							case SceneID.Title:
							case SceneID.PlayerSelect:
								return true;
							default:
								return true;
						}
					}
				}
				return false;
			}
		}

		protected override bool CancelButton
		{
			get
			{
				switch (SceneID)
				{
					case SceneID.Title:
					case SceneID.PlayerSelect:
						if (Input.GetKeyDown(KeyCode.Escape))return true;
						break;
				}

				// Backspace and device cancel controls work in every scene.
				if (Input.GetKeyDown(KeyCode.Backspace))return true;
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.GetCancelControl().WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}

		protected override bool PageLeftButton
		{
			get
			{
				// Any left navigation, including keys and the stick, also pages left. Since
				// m_Update handles menu input before direction input, a single left press raises
				// OnPageLeft and then OnLeft.
				if (LeftButton)return true;
				
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.LeftBumper.WasPressed || device.LeftTrigger.WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}

		protected override bool PageRightButton
		{
			get
			{
				// Mirrors page left, using right navigation, the right bumper and the right
				// trigger.
				if (RightButton)return true;
				
				foreach (var device in InControl.InputManager.Devices)
				{
					if (device.RightBumper.WasPressed || device.RightTrigger.WasPressed)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
