using InControl;

namespace Briralio
{
	public partial class PlayerActions
	{
		/// <summary>
		/// Keyboard keys for every action. Movement is on both the arrows and WASD; the actions sit
		/// under the right hand for WASD (J K L I) and under the left hand for the arrows (Z X C V),
		/// with the Space, Control, Alt and Command keys that PlayerManager also takes as a desktop
		/// join. Escape is bound to Menu only: CreateWithDefaultDesktopBindings adds it to Cancel.
		/// </summary>
		private static void AppendDesktopActionKeys(PlayerActions playerActions)
		{
			// Held for the whole combo, so it is never pressed by accident during play.
			playerActions.Cheat.AddDefaultBinding(Key.LeftControl, Key.LeftShift, Key.F10);

			playerActions.Confirm.AddDefaultBinding(Key.Return);
			playerActions.Confirm.AddDefaultBinding(Key.PadEnter);
			playerActions.Confirm.AddDefaultBinding(Key.Space);
			playerActions.Cancel.AddDefaultBinding(Key.Backspace);
			playerActions.Menu.AddDefaultBinding(Key.Escape);
			playerActions.Sprint.AddDefaultBinding(Key.LeftShift);
			playerActions.Sprint.AddDefaultBinding(Key.RightShift);

			// Space is both Confirm and Jump, as Action1 is on a gamepad.
			playerActions.Attack.AddDefaultBinding(Key.J);
			playerActions.Attack.AddDefaultBinding(Key.Z);
			playerActions.Attack.AddDefaultBinding(Key.LeftControl);
			playerActions.Attack.AddDefaultBinding(Key.RightControl);
			playerActions.Jump.AddDefaultBinding(Key.K);
			playerActions.Jump.AddDefaultBinding(Key.X);
			playerActions.Jump.AddDefaultBinding(Key.Space);
			// Power Attack is Attack and Jump pressed together, as on the arcade panels.
			playerActions.PowerAttack.AddDefaultBinding(Key.J, Key.K);
			playerActions.PowerAttack.AddDefaultBinding(Key.Z, Key.X);
			playerActions.Special.AddDefaultBinding(Key.L);
			playerActions.Special.AddDefaultBinding(Key.C);
			playerActions.Special.AddDefaultBinding(Key.LeftAlt);
			playerActions.Special.AddDefaultBinding(Key.RightAlt);
			playerActions.AlternateAction.AddDefaultBinding(Key.I);
			playerActions.AlternateAction.AddDefaultBinding(Key.V);
			playerActions.AlternateAction.AddDefaultBinding(Key.LeftCommand);
			playerActions.AlternateAction.AddDefaultBinding(Key.RightCommand);

			playerActions.Up.AddDefaultBinding(Key.UpArrow);
			playerActions.Up.AddDefaultBinding(Key.W);
			playerActions.Down.AddDefaultBinding(Key.DownArrow);
			playerActions.Down.AddDefaultBinding(Key.S);
			playerActions.Left.AddDefaultBinding(Key.LeftArrow);
			playerActions.Left.AddDefaultBinding(Key.A);
			playerActions.Right.AddDefaultBinding(Key.RightArrow);
			playerActions.Right.AddDefaultBinding(Key.D);
			// Paging shares the left and right keys with movement, as on the arcade panels and
			// the D-pad; Q and E page only.
			playerActions.PageLeft.AddDefaultBinding(Key.LeftArrow);
			playerActions.PageLeft.AddDefaultBinding(Key.A);
			playerActions.PageLeft.AddDefaultBinding(Key.Q);
			playerActions.PageRight.AddDefaultBinding(Key.RightArrow);
			playerActions.PageRight.AddDefaultBinding(Key.D);
			playerActions.PageRight.AddDefaultBinding(Key.E);

			// The number pad stands in for the stick: it feeds the Joy actions and MoveJoy.
			playerActions.UpJoy.AddDefaultBinding(Key.Pad8);
			playerActions.DownJoy.AddDefaultBinding(Key.Pad2);
			playerActions.LeftJoy.AddDefaultBinding(Key.Pad4);
			playerActions.RightJoy.AddDefaultBinding(Key.Pad6);
		}
	}
}
