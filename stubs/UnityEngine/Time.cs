// Stand-in for UnityEngine (the engine, absent here): Time, advanced only by EngineLoop.Step, so that frames and
// clocks are deterministic (realtimeSinceStartup is the sum of the unscaled frame times).
using System;

namespace UnityEngine
{
	public static class Time
	{
		static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
		static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime;
		static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		static int s_FrameCount;
		internal static bool s_InFixedStep;  // inside FixedUpdate: time and deltaTime are the fixed ones

		public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
		public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;
		public static float unscaledTime => (float)s_UnscaledTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float realtimeSinceStartup => (float)s_UnscaledTime;
		public static float fixedTime => (float)s_FixedTime;
		public static float smoothDeltaTime => s_SmoothDeltaTime;
		public static float timeSinceLevelLoad => (float)((s_InFixedStep ? s_FixedTime : s_Time) - s_LevelLoadTime);
		public static int frameCount => s_FrameCount;

		public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
		public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = Math.Max(0.0001f, value); }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float maximumParticleDeltaTime { get; set; } = 0.03f;

		/// <summary>Starts a frame that took <paramref name="unscaled"/> seconds of real time.</summary>
		internal static void BeginFrame(float unscaled)
		{
			unscaled = Math.Max(0f, unscaled);
			s_FrameCount++;
			s_UnscaledDeltaTime = unscaled;
			s_UnscaledTime += unscaled;
			s_DeltaTime = Math.Min(unscaled, maximumDeltaTime) * s_TimeScale;
			s_Time += s_DeltaTime;
			s_SmoothDeltaTime = s_FrameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
		}

		/// <summary>Advances fixedTime by one step if game time has reached it.</summary>
		internal static bool NextFixedStep()
		{
			if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-6) return false;
			s_FixedTime += s_FixedDeltaTime;
			return true;
		}

		/// <summary>A scene was loaded singly: timeSinceLevelLoad starts again from zero.</summary>
		internal static void ResetLevelLoad() => s_LevelLoadTime = s_Time;
	}
}
