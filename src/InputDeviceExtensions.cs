using InControl;

/// <summary>
/// Menu input read straight from a device. Known layouts use Action1 to confirm, Action2 to cancel
/// and the d-pad or left stick (with repeats) to move; unknown layouts use raw buttons: 5 confirm,
/// 6 cancel, 2 left, 3 right, as in InputHandler_InControl.
/// </summary>
public static class InputDeviceExtensions
{
	public static InputControl GetConfirmControl(this InputDevice device)
	{
		return device.IsUnknown ? device.GetControl(InputControlType.Button5) : device.Action1;
	}

	public static InputControl GetCancelControl(this InputDevice device)
	{
		return device.IsUnknown ? device.GetControl(InputControlType.Button6) : device.Action2;
	}

	public static bool HasConfirmInput(this InputDevice device)
	{
		return device.GetConfirmControl().WasPressed;
	}

	public static bool HasCancelInput(this InputDevice device)
	{
		return device.GetCancelControl().WasPressed;
	}

	public static bool HasLeftInput(this InputDevice device)
	{
		if (device.IsUnknown)
			return device.GetControl(InputControlType.Button2).WasPressed;

		return device.DPadLeft.WasPressed || device.LeftStick.Left.WasPressed || device.LeftStick.Left.WasRepeated;
	}

	public static bool HasRightInput(this InputDevice device)
	{
		if (device.IsUnknown)
			return device.GetControl(InputControlType.Button3).WasPressed;

		return device.DPadRight.WasPressed || device.LeftStick.Right.WasPressed || device.LeftStick.Right.WasRepeated;
	}
}
