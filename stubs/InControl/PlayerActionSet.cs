// Stand-in for InControl (the input library, absent here): player action sets, actions and two-axis actions.
// An action's value is the largest of its bindings' values: keys read UnityEngine.Input, device controls read the
// set's Device (every attached device while Device is null). Save/Load use a plain text form of the bindings:
// one line per action, "<action name>" then a tab before each binding ("Key:A+S", "Control:Action1").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace InControl
{
	public abstract class PlayerActionSet
	{
		private readonly List<PlayerAction> actions = new List<PlayerAction>();
		private readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();

		protected PlayerActionSet()
		{
			InputManager.AddActionSet(this);
		}

		/// <summary>The device the controller bindings read; null reads every attached device.</summary>
		public InputDevice Device { get; set; }

		public InputDevice ActiveDevice => Device ?? InputManager.ActiveDevice;

		public bool Enabled { get; set; } = true;

		public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

		protected PlayerAction CreatePlayerAction(string name)
		{
			var action = new PlayerAction(name, this);
			actions.Add(action);
			return action;
		}

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			var action = new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
			twoAxisActions.Add(action);
			return action;
		}

		/// <summary>Stops the per-frame update of this set.</summary>
		public void Destroy()
		{
			InputManager.RemoveActionSet(this);
		}

		public void ClearInputState()
		{
			foreach (var action in actions)
				action.ClearInputState();
			foreach (var action in twoAxisActions)
				action.ClearInputState();
		}

		public string Save()
		{
			var text = new StringBuilder();
			foreach (var action in actions)
			{
				text.Append(action.Name);
				foreach (var binding in action.bindings)
					text.Append('\t').Append(binding.Save());
				text.Append('\n');
			}
			return text.ToString();
		}

		/// <summary>Replaces the bindings of each action named in <paramref name="data"/> (as written by Save).</summary>
		public void Load(string data)
		{
			foreach (var line in data.Split('\n'))
			{
				var fields = line.Split('\t');
				var action = actions.Find(a => a.Name == fields[0]);
				if (action == null)
					continue;
				action.bindings.Clear();
				foreach (var field in fields.Skip(1))
					action.AddBinding(BindingSource.Load(field));
			}
		}

		internal void Update()
		{
			foreach (var action in actions)
				action.Update();
			foreach (var action in twoAxisActions)
				action.Update();
		}
	}

	public class PlayerAction : OneAxisInputControl
	{
		internal readonly List<BindingSource> bindings = new List<BindingSource>();
		private readonly PlayerActionSet owner;

		internal PlayerAction(string name, PlayerActionSet owner)
		{
			Name = name;
			this.owner = owner;
		}

		internal string Name { get; }

		/// <summary>Binds the keys together: the action is pressed while all of them are held.</summary>
		public void AddDefaultBinding(params Key[] keys) => AddBinding(new KeyBindingSource(keys));

		public void AddDefaultBinding(InputControlType control) => AddBinding(new DeviceBindingSource(control));

		/// <summary>Nothing here starts listening for a new binding, so there is nothing to stop.</summary>
		public void StopListeningForBinding()
		{
		}

		internal void AddBinding(BindingSource binding)
		{
			if (!bindings.Contains(binding))
				bindings.Add(binding);
		}

		protected override float ReadValue()
		{
			if (!owner.Enabled)
				return 0f;
			float value = 0f;
			foreach (var binding in bindings)
				value = Math.Max(value, binding.GetValue(owner.Device));
			return value;
		}
	}

	/// <summary>Two axes from four actions: x = positive X - negative X, y = positive Y - negative Y.</summary>
	public class PlayerTwoAxisAction : TwoAxisInputControl
	{
		internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
			: base(() => new UnityEngine.Vector2(positiveX.Value - negativeX.Value, positiveY.Value - negativeY.Value))
		{
		}
	}
}
