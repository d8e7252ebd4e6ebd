// Stand-in for InControl (the input library, absent here): one-axis and two-axis controls.
// A control works out its state once per frame (Time.frameCount), when first read or when InControlManager updates;
// WasPressed is true on the first frame the value is pressed, WasRepeated while held (after a delay, at an interval).
using System;
using UnityEngine;

namespace InControl
{
	/// <summary>A value in 0..1 read once per frame, with pressed, edge and repeat states.</summary>
	public class OneAxisInputControl
	{
		private const float RepeatDelay = 0.8f;
		private const float RepeatInterval = 0.1f;

		private int frame;
		private float value;
		private bool thisState, lastState, repeated, ignoreUntilReleased;
		private float pressTime;
		private int repeats;
		private ulong tick;

		internal OneAxisInputControl()
		{
			// The creation frame counts as evaluated and unpressed, so a press on any later frame is an edge.
			frame = Time.frameCount;
		}

		public float Value { get { Update(); return value; } }
		public bool IsPressed { get { Update(); return thisState; } }
		public bool WasPressed { get { Update(); return thisState && !lastState; } }
		public bool WasRepeated { get { Update(); return repeated; } }

		/// <summary>The frame on which the value last changed.</summary>
		internal ulong UpdateTick { get { Update(); return tick; } }

		protected virtual float ReadValue() => 0f;

		/// <summary>The value at which the control counts as pressed (any value above zero when 0).</summary>
		protected virtual float Threshold => 0f;

		internal void Update()
		{
			if (frame == Time.frameCount)
				return;
			frame = Time.frameCount;

			float v = ReadValue();
			if (ignoreUntilReleased)
			{
				if (v > 0f)
					v = 0f;
				else
					ignoreUntilReleased = false;
			}
			if (v != value)
				tick = (ulong)frame;
			value = v;

			lastState = thisState;
			thisState = v > 0f && v >= Threshold;
			repeated = false;
			if (thisState && !lastState)
			{
				pressTime = Time.unscaledTime;
				repeats = 0;
			}
			else if (thisState)
			{
				float held = Time.unscaledTime - pressTime;
				int n = held < RepeatDelay ? 0 : 1 + (int)((held - RepeatDelay) / RepeatInterval);
				repeated = n > repeats;
				repeats = n;
			}
		}

		/// <summary>Reads nothing for the rest of this frame, and nothing from a value still held until it is released.</summary>
		internal void ClearInputState()
		{
			Update();
			ignoreUntilReleased = value > 0f;
			value = 0f;
			thisState = lastState = repeated = false;
		}
	}

	/// <summary>A device's named control. Only the tests hold its raw value, with <see cref="SetValue"/>.</summary>
	public class InputControl : OneAxisInputControl
	{
		private float raw;

		internal InputControl(InputControlType target)
		{
			Target = target;
		}

		internal InputControlType Target { get; }

		public string Handle => Target.ToString();

		/// <summary>Holds the raw value (1 pressed, 0 released; sticks 0..1 per direction) until set again. Only the tests call it.</summary>
		internal void SetValue(float value) => raw = value;

		protected override float ReadValue() => raw;
	}

	/// <summary>A stick-like pair of axes read once per frame, with dead zones, smoothing and four directions.</summary>
	public class TwoAxisInputControl
	{
		private readonly Func<Vector2> read;
		private int frame;
		private Vector2 value;
		private ulong tick;

		internal TwoAxisInputControl(Func<Vector2> read)
		{
			this.read = read;
			frame = Time.frameCount;
			Up = new Direction(this, v => v.y);
			Down = new Direction(this, v => -v.y);
			Left = new Direction(this, v => -v.x);
			Right = new Direction(this, v => v.x);
		}

		public float LowerDeadZone { get; set; } = 0f;
		public float UpperDeadZone { get; set; } = 1f;
		public float StateThreshold { get; set; } = 0f;

		/// <summary>The share of the way from the last value to the new one taken each frame; 1 follows at once.</summary>
		public float Sensitivity { get; set; } = 1f;

		public DeadZoneFunc DeadZoneFunc { get; set; }

		public OneAxisInputControl Up { get; }
		public OneAxisInputControl Down { get; }
		public OneAxisInputControl Left { get; }
		public OneAxisInputControl Right { get; }

		public Vector2 Value { get { Update(); return value; } }

		/// <summary>The frame on which the value last changed.</summary>
		public ulong UpdateTick { get { Update(); return tick; } }

		internal void Update()
		{
			if (frame == Time.frameCount)
				return;
			frame = Time.frameCount;

			Vector2 raw = read();
			Vector2 target = DeadZoneFunc == null ? raw : DeadZoneFunc(raw.x, raw.y, LowerDeadZone, UpperDeadZone);
			Vector2 next = Sensitivity >= 1f ? target : value + (target - value) * Sensitivity;
			if ((next - target).sqrMagnitude < 0.0001f)
				next = target;
			if (next != value)
				tick = (ulong)frame;
			value = next;
		}

		internal void ClearInputState()
		{
			Update();
			value = Vector2.zero;
			Up.ClearInputState();
			Down.ClearInputState();
			Left.ClearInputState();
			Right.ClearInputState();
		}

		/// <summary>One direction of the pair: the positive part of one axis.</summary>
		private sealed class Direction : OneAxisInputControl
		{
			private readonly TwoAxisInputControl owner;
			private readonly Func<Vector2, float> axis;

			internal Direction(TwoAxisInputControl owner, Func<Vector2, float> axis)
			{
				this.owner = owner;
				this.axis = axis;
			}

			protected override float ReadValue() => Math.Max(0f, axis(owner.Value));

			protected override float Threshold => owner.StateThreshold;
		}
	}
}
