/*
 * Defines the game's InControl action set. It holds named buttons for menus and combat, a digital
 * four-way Move built from the direction buttons, and a separate analog MoveJoy built from stick
 * directions. The constructor only creates the actions and tunes MoveJoy, so no bindings exist
 * until one of the static factories adds them. Each factory builds a fresh set, adds keyboard,
 * arcade-panel or gamepad default bindings, and sets up rebinding through AppendListenOptions. The
 * same action set type thus serves desktop, controller and one- or two-player arcade setups, with
 * AppendDesktopActionKeys supplying the desktop keys.
 */
using UnityEngine;
using InControl;

namespace Briralio
{
	public partial class PlayerActions : PlayerActionSet
	{
		#region Constants

		private const float MOVE_JOY_SENSITIVITY = 0.1f;

		/// <summary>
		/// Action names handed to CreatePlayerAction, which identify each action within the set.
		/// </summary>
		private const string CHEAT = "Cheat";
		private const string CONFIRM = "Confirm";
		private const string CANCEL = "Cancel";
		private const string SPRINT = "Sprint";
		private const string MENU = "Menu";
		private const string ATTACK = "Attack";
		private const string POWER_ATTACK = "Power Attack";
		private const string ALTERNATE_ACTION = "Alternate Action";
		private const string SPECIAL = "Special";
		private const string JUMP = "Jump";
		private const string UP = "Up";
		private const string DOWN = "Down";
		private const string LEFT = "Left";
		private const string RIGHT = "Right";
		private const string UP_JOY = "Up Joy";
		private const string DOWN_JOY = "Down Joy";
		private const string LEFT_JOY = "Left Joy";
		private const string RIGHT_JOY = "Right Joy";
		private const string PAGE_LEFT = "Page Left";
		private const string PAGE_RIGHT = "Page Right";

		#endregion

		#region Properties

		/// <summary>
		/// Assigned once in the constructor and not replaced by any code here.
		/// </summary>
		public PlayerAction Cheat;
		public PlayerAction Confirm;
		public PlayerAction Cancel;
		public PlayerAction Sprint;
		public PlayerAction Menu;

		public PlayerAction Attack;
		public PlayerAction PowerAttack;
		public PlayerAction AlternateAction;
		public PlayerAction Special;
		public PlayerAction Jump;

		public PlayerAction Up;
		public PlayerAction Down;
		public PlayerAction Left;
		public PlayerAction Right;
		public PlayerAction PageLeft;
		public PlayerAction PageRight;
		/// <summary>
		/// Digital movement composed from Left, Right, Down and Up, so keyboard and D-pad bindings
		/// drive it.
		/// </summary>
		public PlayerTwoAxisAction Move;

		public PlayerAction UpJoy;
		public PlayerAction DownJoy;
		public PlayerAction LeftJoy;
		public PlayerAction RightJoy;
		/// <summary>
		/// Analog movement from the stick actions, kept apart from Move so it can have its own
		/// sensitivity, dead zone and threshold.
		/// </summary>
		public PlayerTwoAxisAction MoveJoy;

		#endregion

		#region Methods

		public PlayerActions()
		{
			Cheat = CreatePlayerAction(CHEAT);
			Confirm = CreatePlayerAction(CONFIRM);
			Cancel = CreatePlayerAction(CANCEL);
			Sprint = CreatePlayerAction(SPRINT);
			Menu = CreatePlayerAction(MENU);

			Attack = CreatePlayerAction(ATTACK);
			PowerAttack = CreatePlayerAction(POWER_ATTACK);
			Special = CreatePlayerAction(SPECIAL);
			Jump = CreatePlayerAction(JUMP);
			AlternateAction = CreatePlayerAction(ALTERNATE_ACTION);

			Up = CreatePlayerAction(UP);
			Down = CreatePlayerAction(DOWN);
			Left = CreatePlayerAction(LEFT);
			Right = CreatePlayerAction(RIGHT);
			PageLeft = CreatePlayerAction(PAGE_LEFT);
			PageRight = CreatePlayerAction(PAGE_RIGHT);
			// Argument order is negative X, positive X, negative Y, positive Y, as
			// CreateTwoAxisPlayerAction expects.
			Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);

			UpJoy = CreatePlayerAction(UP_JOY);
			DownJoy = CreatePlayerAction(DOWN_JOY);
			LeftJoy = CreatePlayerAction(LEFT_JOY);
			RightJoy = CreatePlayerAction(RIGHT_JOY);
			MoveJoy = CreateTwoAxisPlayerAction(LeftJoy, RightJoy, DownJoy, UpJoy);
			MoveJoy.Sensitivity = MOVE_JOY_SENSITIVITY;
			MoveJoy.DeadZoneFunc = InputHandler.ScaledRadial;
			// MoveJoy counts as pressed only at full deflection, while smaller deflections still
			// report their value.
			MoveJoy.StateThreshold = 1f;
		}

		/// <summary>
		/// Full default set: desktop keys plus gamepad bindings, so either device drives the same
		/// player.
		/// </summary>
		public static PlayerActions CreateWithDefaultBindings()
		{
			var playerActions = new PlayerActions();

			AppendDesktopActionKeys(playerActions);
			AppendGamepadActions(playerActions);
			AppendListenOptions(playerActions);

			return playerActions;
		}

		/// <summary>
		/// Keyboard only; adds Escape to Cancel, which no other factory here does directly.
		/// </summary>
		public static PlayerActions CreateWithDefaultDesktopBindings()
		{
			var playerActions = new PlayerActions();

			AppendDesktopActionKeys(playerActions);
			AppendListenOptions(playerActions);
			playerActions.Cancel.AddDefaultBinding(Key.Escape);

			return playerActions;
		}

		/// <summary>
		/// One set bound to both arcade panels' keys, so either side controls it.
		/// </summary>
		public static PlayerActions CreateWithDefaultArcadeBindings()
		{
			var playerActions = new PlayerActions();

			AppendArcadeActionKeys(playerActions, 0);
			AppendArcadeActionKeys(playerActions, 1);
			AppendListenOptions(playerActions);

			return playerActions;
		}

		/// <summary>
		/// One set for a single panel: i of 0 or 1 picks the layout, and any other value leaves
		/// every action without default bindings.
		/// </summary>
		public static PlayerActions CreateWithDefaultArcadeBindings(int i)
		{
			var playerActions = new PlayerActions();

			AppendArcadeActionKeys(playerActions, i);
			AppendListenOptions(playerActions);

			return playerActions;
		}

		/// <summary>
		/// Gamepad only, with no keyboard defaults.
		/// </summary>
		public static PlayerActions CreateWithDefaultControllerBindings()
		{
			var playerActions = new PlayerActions();

			AppendGamepadActions(playerActions);
			AppendListenOptions(playerActions);

			return playerActions;
		}

		private static void AppendListenOptions(PlayerActions playerActions)
		{
			// Allow unknown controllers to be bound.
			playerActions.ListenOptions.IncludeUnknownControllers = true;

			// Allow up to 4 bindings; stop listening when escape is pressed.
			playerActions.ListenOptions.MaxAllowedBindings = 4;
			// Runs for each candidate input while listening: Escape stops listening and is refused
			// by returning false, and any other input is accepted.
			playerActions.ListenOptions.OnBindingFound = (action, binding) =>
			{
				if (binding == new KeyBindingSource(Key.Escape))
				{
					action.StopListeningForBinding();
					return false;
				}
				return true;
			};

			// Logging only; these handlers do not change the binding.
			playerActions.ListenOptions.OnBindingAdded += (action, binding) =>
			{
				Debug.Log("Binding added... " + binding.DeviceName + ": " + binding.Name);
			};

			playerActions.ListenOptions.OnBindingRejected += (action, binding, reason) =>
			{
				Debug.Log("Binding rejected... " + reason);
			};
		}

		/// <summary>
		/// Player 0 and player 1 use separate key clusters with the same set of actions, so code
		/// that reads PlayerActions works the same for either panel.
		/// </summary>
		private static void AppendArcadeActionKeys(PlayerActions playerActions, int playerIndex)
		{
			if (playerIndex == 0)
			{
				playerActions.Menu.AddDefaultBinding(Key.Return);
				playerActions.Confirm.AddDefaultBinding(Key.LeftControl);
				playerActions.Cancel.AddDefaultBinding(Key.LeftAlt);
				playerActions.Confirm.AddDefaultBinding(Key.Key5);
				playerActions.Cancel.AddDefaultBinding(Key.P);
				// Attack shares Confirm's key and Jump shares Cancel's, so each button has one
				// meaning in menus and another in play.
				playerActions.Attack.AddDefaultBinding(Key.LeftControl);
				playerActions.Sprint.AddDefaultBinding(Key.LeftShift);
				playerActions.Sprint.AddDefaultBinding(Key.Z);
				// Key combination: Power Attack fires only while both keys are held together.
				playerActions.PowerAttack.AddDefaultBinding(Key.LeftControl, Key.LeftAlt);
				playerActions.AlternateAction.AddDefaultBinding(Key.Space);
				playerActions.Special.AddDefaultBinding(Key.X);
				playerActions.Jump.AddDefaultBinding(Key.LeftAlt);
				playerActions.Up.AddDefaultBinding(Key.UpArrow);
				playerActions.Down.AddDefaultBinding(Key.DownArrow);
				playerActions.Left.AddDefaultBinding(Key.LeftArrow);
				playerActions.Right.AddDefaultBinding(Key.RightArrow);
				// Page actions reuse the arrow keys, so paging and horizontal movement share
				// input.
				playerActions.PageLeft.AddDefaultBinding(Key.LeftArrow);
				playerActions.PageRight.AddDefaultBinding(Key.RightArrow);
			}
			else if (playerIndex == 1)
			{
				// Mirrors player 0 key for key: A and S take the roles of Left Control and Left
				// Alt, and R, F, D and G those of the up, down, left and right arrows.
				playerActions.Menu.AddDefaultBinding(Key.Escape);
				playerActions.Confirm.AddDefaultBinding(Key.A);
				playerActions.Cancel.AddDefaultBinding(Key.S);
				playerActions.Confirm.AddDefaultBinding(Key.Key6);
				playerActions.Cancel.AddDefaultBinding(Key.Tab);
				playerActions.Attack.AddDefaultBinding(Key.A);
				playerActions.Sprint.AddDefaultBinding(Key.W);
				playerActions.Sprint.AddDefaultBinding(Key.I);
				playerActions.PowerAttack.AddDefaultBinding(Key.A, Key.S);
				playerActions.AlternateAction.AddDefaultBinding(Key.Q);
				playerActions.Special.AddDefaultBinding(Key.K);
				playerActions.Jump.AddDefaultBinding(Key.S);
				playerActions.Up.AddDefaultBinding(Key.R);
				playerActions.Down.AddDefaultBinding(Key.F);
				playerActions.Left.AddDefaultBinding(Key.D);
				playerActions.Right.AddDefaultBinding(Key.G);
				playerActions.PageLeft.AddDefaultBinding(Key.D);
				playerActions.PageRight.AddDefaultBinding(Key.G);
			}
		}

		private static void AppendGamepadActions(PlayerActions playerActions)
		{
			// Confirm also takes Command, Menu and Select, the same buttons bound to Menu below,
			// so one press can count for both actions.
			playerActions.Confirm.AddDefaultBinding(InputControlType.Command);
			playerActions.Confirm.AddDefaultBinding(InputControlType.Menu);
			playerActions.Confirm.AddDefaultBinding(InputControlType.Select);
			playerActions.Confirm.AddDefaultBinding(InputControlType.Action1);
			// Action2 is both Cancel and AlternateAction, just as Action1 is both Confirm and
			// Jump.
			playerActions.Cancel.AddDefaultBinding(InputControlType.Action2);

			// Every trigger, bumper and side button sprints; the same inputs also page left or
			// right below.
			playerActions.Sprint.AddDefaultBinding(InputControlType.LeftTrigger);
			playerActions.Sprint.AddDefaultBinding(InputControlType.LeftBumper);
			playerActions.Sprint.AddDefaultBinding(InputControlType.RightTrigger);
			playerActions.Sprint.AddDefaultBinding(InputControlType.RightBumper);
			playerActions.Sprint.AddDefaultBinding(InputControlType.LeftSL);
			playerActions.Sprint.AddDefaultBinding(InputControlType.LeftSR);
			playerActions.Sprint.AddDefaultBinding(InputControlType.RightSL);
			playerActions.Sprint.AddDefaultBinding(InputControlType.RightSR);

			playerActions.Menu.AddDefaultBinding(InputControlType.Command);
			playerActions.Menu.AddDefaultBinding(InputControlType.Menu);
			playerActions.Menu.AddDefaultBinding(InputControlType.Select);

			playerActions.Special.AddDefaultBinding(InputControlType.Action4);
			playerActions.Attack.AddDefaultBinding(InputControlType.Action3);
			playerActions.AlternateAction.AddDefaultBinding(InputControlType.Action2);

			playerActions.Jump.AddDefaultBinding(InputControlType.Action1);

			playerActions.PageLeft.AddDefaultBinding(InputControlType.DPadLeft);
			playerActions.PageLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
			playerActions.PageLeft.AddDefaultBinding(InputControlType.LeftTrigger);
			playerActions.PageLeft.AddDefaultBinding(InputControlType.LeftBumper);
			playerActions.PageLeft.AddDefaultBinding(InputControlType.LeftSL);
			playerActions.PageLeft.AddDefaultBinding(InputControlType.RightSL);

			playerActions.PageRight.AddDefaultBinding(InputControlType.DPadRight);
			playerActions.PageRight.AddDefaultBinding(InputControlType.LeftStickRight);
			playerActions.PageRight.AddDefaultBinding(InputControlType.RightTrigger);
			playerActions.PageRight.AddDefaultBinding(InputControlType.RightBumper);
			playerActions.PageRight.AddDefaultBinding(InputControlType.LeftSR);
			playerActions.PageRight.AddDefaultBinding(InputControlType.RightSR);

			playerActions.Left.AddDefaultBinding(InputControlType.DPadLeft);
			playerActions.Right.AddDefaultBinding(InputControlType.DPadRight);
			playerActions.Up.AddDefaultBinding(InputControlType.DPadUp);
			playerActions.Down.AddDefaultBinding(InputControlType.DPadDown);

			// The left stick feeds the Joy actions and paging, while the D-pad feeds Move.
			playerActions.LeftJoy.AddDefaultBinding(InputControlType.LeftStickLeft);
			playerActions.RightJoy.AddDefaultBinding(InputControlType.LeftStickRight);
			playerActions.UpJoy.AddDefaultBinding(InputControlType.LeftStickUp);
			playerActions.DownJoy.AddDefaultBinding(InputControlType.LeftStickDown);
		}

		#endregion
	}
}
