// Stand-in for UnityEngine (the engine, absent here): ParticleSystem with its MainModule, EmitParams and MinMaxCurve, and ParticleSystemRenderer; nothing is simulated.
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear,
		StopEmitting,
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

		/// <summary>A constant value, the only mode the code's systems use.</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			/// <summary>The value at time (0 to 1 of the duration): the constant.</summary>
			public float Evaluate(float time) => constant;

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}
}
