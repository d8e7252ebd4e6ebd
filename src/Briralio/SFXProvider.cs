using System;
using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// The sound-effect service. This base is the silent default: sounds are dropped, but the volume
	/// setting is kept and reported like any provider's.
	/// </summary>
	public class SFXProvider : Service
	{
		/// <summary>
		/// Volume steps run from 0 to VOL_LEVELS; SetVolume01 rounds up, so 0.35 is level 4.
		/// </summary>
		private const int VOL_LEVELS = 10;

		/// <summary>
		/// How far a sound at the screen edge pans, from 0 (always centred) to 1 (fully to one side).
		/// </summary>
		public static float panFactor = 1f;

		/// <summary>
		/// Raised after any provider's volume changes.
		/// </summary>
		public static event Action OnVolumeChange;

		protected float globalVolume = 1f;
		private int volumeLevel = VOL_LEVELS;

		public SFXProvider() : base() { }

		public override void Cleanup() { }

		public virtual void m_Update() { }

		public virtual void EnqueueSound(SoundType type, float volume = 1f, float pitch = 1f) { }

		public virtual void EnqueueSound(SoundType type, Vector2 pos, float volume = 1f, float pitch = 1f) { }

		public void SetVolume01(float f)
		{
			f = Mathf.Clamp01(f);
			volumeLevel = Mathf.CeilToInt(f * VOL_LEVELS);
			globalVolume = f;
			if (OnVolumeChange != null) { OnVolumeChange(); }
		}

		public float GetVolume01()
		{
			return globalVolume;
		}

		public int GetVolumeLevel()
		{
			return volumeLevel;
		}
	}
}
