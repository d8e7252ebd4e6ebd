// Stand-in for UnityEngine (the engine, absent here): AudioSource, AudioClip and AudioListener; nothing is heard, the values
// set are kept, and a playing source's time runs until its clip ends.
namespace UnityEngine
{
	/// <summary>A sound asset. A placeholder clip lasts one second at 44100 Hz.</summary>
	public class AudioClip : Object
	{
		[SerializeField] float m_Length = 1f;
		[SerializeField] int m_Frequency = 44100;

		/// <summary>Length in seconds.</summary>
		public float length => m_Length;
		/// <summary>Samples per second.</summary>
		public int frequency => m_Frequency;
	}

	/// <summary>Plays a clip: isPlaying is true from Play until Stop, Pause or the clip's end, and only with a clip.</summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] float m_PanStereo;
		bool m_Playing;
		float m_Time;

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public float pitch { get => m_Pitch; set => m_Pitch = value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		/// <summary>Left (-1) to right (1).</summary>
		public float panStereo { get => m_PanStereo; set => m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
		public bool bypassEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }

		public bool isPlaying => m_Playing && m_Clip != null;

		/// <summary>Playback position in seconds.</summary>
		public float time { get => m_Time; set => m_Time = value; }
		/// <summary>Playback position in samples of the clip.</summary>
		public int timeSamples => m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0;

		/// <summary>Plays from the current time, which Stop rewinds to 0.</summary>
		public void Play() => m_Playing = true;

		public void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
		}

		public void Pause() => m_Playing = false;
		public void UnPause() => m_Playing = true;

		/// <summary>Each frame, every source playing a clip on an active object moves on by the real time at its pitch; at
		/// the clip's end it wraps when it loops, or stops.</summary>
		internal static void AdvanceClocks()
		{
			foreach (Object o in Lifecycle.FindObjects(typeof(AudioSource), false))
			{
				var source = (AudioSource)o;
				if (!source.enabled || !source.isPlaying) continue;
				source.m_Time += Time.unscaledDeltaTime * source.m_Pitch;
				float length = source.m_Clip.length;
				if (source.m_Time < length) continue;
				if (source.m_Loop && length > 0f) source.m_Time %= length;
				else source.Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
