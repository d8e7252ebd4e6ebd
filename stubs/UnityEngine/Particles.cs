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

	/// <summary>
	/// Keeps whether it plays and how many particles it has emitted since it was last cleared.
	/// Play and Stop with withChildren reach the systems on child objects too.
	/// </summary>
	public class ParticleSystem : Component
	{
		[SerializeField] bool loop = true;
		[SerializeField] bool playOnAwake = true;
		[SerializeField] float duration = 5f;
		[SerializeField] MinMaxCurve startSpeed = 5f;
		bool m_Playing;

		public bool isPlaying => m_Playing;

		/// <summary>Particles emitted since the last clear.</summary>
		internal int particleCount { get; private set; }

		/// <summary>The emission position of the last Emit with parameters.</summary>
		internal Vector3 lastEmitPosition { get; private set; }

		public MainModule main => new MainModule(this);

		public void Play() => Play(true);

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Playing = true;
		}

		public void Stop() => Stop(true);

		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.particleCount = 0;
			}
		}

		public void Emit(int count) => particleCount += Math.Max(0, count);

		public void Emit(EmitParams emitParams, int count)
		{
			lastEmitPosition = emitParams.position;
			Emit(count);
		}

		ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

		/// <summary>The main settings; a copy that writes through to its system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public bool loop { get => m_System.loop; set => m_System.loop = value; }
			public bool playOnAwake { get => m_System.playOnAwake; set => m_System.playOnAwake = value; }
			public float duration => m_System.duration;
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
			public float constantMin;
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
