// Stand-in for UnityEngine (the engine, absent here): ParticleSystem with its MainModule, EmitParams and MinMaxCurve, and ParticleSystemRenderer; nothing is simulated.
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear,
		StopEmitting,
	}

	public enum ParticleSystemCurveMode
	{
		Constant,
		Curve,
		TwoConstants,
	}

	/// <summary>Keeps its main settings; no particle is simulated, so Play, Stop and Emit change nothing.</summary>
	public class ParticleSystem : Component
	{
		[SerializeField] bool loop = true;
		[SerializeField] bool playOnAwake = true;
		[SerializeField] MinMaxCurve startSpeed = 5f;
		public MainModule main => new MainModule(this);

		public void Play() => Play(true);

		public void Play(bool withChildren) { }

		public void Stop() => Stop(true);

		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { }

		public void Emit(int count) { }

		public void Emit(EmitParams emitParams, int count) { }

		/// <summary>The main settings; a copy that writes through to its system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public bool loop { get => m_System.loop; set => m_System.loop = value; }
			public bool playOnAwake { get => m_System.playOnAwake; set => m_System.playOnAwake = value; }
			public MinMaxCurve startSpeed { get => m_System.startSpeed; set => m_System.startSpeed = value; }
		}

		public struct EmitParams
		{
			public Vector3 position { get; set; }
		}

		/// <summary>A value that is a constant, a random pick between two constants, or a curve times a multiplier.</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constant;
			public float constantMax;
			public AnimationCurve curve;
			public float curveMultiplier;

			public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; this.constant = constant; }

			/// <summary>The value at time (0 to 1 of the duration); between two constants, the upper one.</summary>
			public float Evaluate(float time)
			{
				switch (mode)
				{
					case ParticleSystemCurveMode.TwoConstants: return constantMax;
					case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
					default: return constant;
				}
			}

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}
}
