/*
 * Implements the music hooks with a fixed pair of looping AudioSources under a persistent object,
 * swapping between them to crossfade, plus a separate source for one-shot accent clips. PlayClip
 * loads a new clip into the idle source and advances currentIndex so that source becomes current.
 * The base Fading then raises it toward the target while draining the old one. During an accent
 * both music sources are silenced, and fading pauses until accentTime passes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

namespace Briralio {
public class MusicProvider_Standard : MusicProvider {
	private const string LOG_TAG = "Music Provider_Standard";
	private MusicSourceType type = MusicSourceType.Normal;
	private float fadeTimeMultiplier = 1;
	private bool shouldLoop = true;
	private int sourceCount = 2;
	private Transform parent;

	//one-shot accent clip
	protected float accentTime;
	protected AudioSource accentSource;

	//MOST IMPORTANT
	//a list of sources
	private GameObject gameObject;
	private AudioSource[] sources = null;
	private int currentIndex = 0;

	public MusicProvider_Standard(float fadeSpeedMultiplier = 1f)
	{
		gameObject = new GameObject("Music Service");
		Object.DontDestroyOnLoad(gameObject);
		parent = gameObject.transform;

		// This source lives on the parent object itself, apart from the two music sources.
		accentSource = gameObject.AddComponent<AudioSource>();

		this.fadeTimeMultiplier = fadeSpeedMultiplier;
		this.CreateMusicSources();
	}

	public override void EnqueueMusic(MusicType soundID, float pitch = 1f, float volume = 1f)
	{
		if (soundID == MusicType.None)
		{
			return;
		}

 		// A type that is already pending is merged instead of queued twice: the louder volume wins
 		// and the pitches are averaged, e.g. 1 and 0.5 give 0.75.
 		for (int i = head; i != tail; i = (i + 1) % MAX_PENDING)
		{
			if (pending[i].id == soundID)
			{
				pending[i].volume = Mathf.Max(volume, pending[i].volume);
				pending[i].pitch = (pitch + pending[i].pitch) / 2f;
				return;
			}
		}

		// Otherwise writes at tail and advances it modulo MAX_PENDING; the static indices are
		// reached through the base class name.
		pending[MusicProvider.tail].id = soundID;
		pending[MusicProvider.tail].volume = volume;
		pending[MusicProvider.tail].pitch = pitch;

		MusicProvider.tail = (MusicProvider.tail + 1) % MAX_PENDING;
	}

	public override void PauseMusic ()
	{
		CurrentMusicSource.Pause ();
	}

	public override void ResumeMusic ()
	{
		CurrentMusicSource.UnPause ();
	}

	public override void PlayOneShotMusicClip (MusicType type, float pitch = 1f, float volume = 1f)
	{
		AudioClipSet music = LoadClipSet (type);
		AudioClip clip = music.GetRandomClip ();
		if (!clip)
			return;

		// The extra second keeps IsInAccent true briefly after the clip ends, e.g. a 3 s clip
		// started at time 10 holds fading until 14.
		accentTime = Time.unscaledTime + clip.length + 1f;

		// Both music sources are muted; Fading is suspended while IsInAccent holds, and afterwards
		// it lerps the current source back up from zero.
		this.CurrentMusicSource.volume = 0;
		this.NextMusicSource.volume = 0;

		this.accentSource.Stop ();
		this.accentSource.volume = music.Volume * volume * TargetMusicVolume;
		this.accentSource.pitch = music.GetRandomPitch () * (pitch);
		this.accentSource.clip = clip;
		this.accentSource.Play ();
	}

	protected override void PlayClip(AudioClip clip, int channel, float pitch = 1f, float volume = 1f, int priority = 1)
	{
		UpdateTargetMusicVol (volume);

		// When the clip is already current, only the target volume changes and the clip keeps
		// playing.
		if (CurrentMusicSource.clip == clip)
			return;
		
		if (NextMusicSource.clip == clip)
		{
			// The clip is already loaded in the idle source, so advancing the index makes it
			// current without reloading it.
			NextMusicIndex();
		} 
		else
		{
			// A new clip is loaded only when the idle source is silent or empty; while the
			// previous track is still fading out, this call does nothing.
			if (NextMusicSource.volume <= 0 || NextMusicSource.clip == null)
			{
				NextMusicSource.time = 0;
				// Starting at zero lets Fading ramp the source up from silence once it becomes
				// current.
				NextMusicSource.volume = 0;
				NextMusicSource.pitch = pitch;
				NextMusicSource.clip = clip;
				NextMusicIndex ();
			}
		}
	}

	public override void Cleanup ()
	{
		this.Stop();
		Object.Destroy(this.gameObject);
	}

	protected override void NextSource()
	{
		// With two sources the index toggles between 0 and 1; the source just left becomes
		// NextMusicSource and Fading drains it.
		++currentIndex;
		if (currentIndex >= this.Length)
		{
			currentIndex = 0;
		} 
		if (!CurrentMusicSource.isPlaying)
		{
			CurrentMusicSource.Play ();
		}
	}

	public void SetFadeTimeMultiplier(float mult) { this.fadeTimeMultiplier = mult; }

	// Set the volume for the current source and mute all others
	public void SetVolume(float vol)
	{
		for (int i = this.Length - 1; i >= 0; --i)
		{
			if (sources[i] == CurrentMusicSource)
			{
				sources[i].volume = vol;
			}
			else
			{
				sources[i].volume = 0;
			}
		}
	}

	private void DecrementVolume(float time)
	{
		for (int i = this.Length-1; i >= 0; --i)
		{
			sources[i].volume -= time * fadeTimeMultiplier;
		}
	}

	public void SetPitch(float pitch)
	{
		for (int i = this.Length - 1; i >= 0; --i)
		{
			this.sources[i].pitch = pitch;
		}
	}

	public void Clear()
	{
		Stop();
		for (int i = this.Length - 1; i >= 0; --i)
		{
			this.sources[i].volume = 0;
			// With its clip cleared, the idle source counts as empty in PlayClip, so the next
			// request loads at once.
			this.sources[i].clip = null;
		}
	}

	public void Stop()
	{
		for (int i = this.Length - 1; i >= 0; --i)
		{
			this.sources[i].Stop();
		}
	}

	public void Play()
	{
		for (int i = this.Length - 1; i >= 0; --i)
		{
			this.sources[i].Play ();
		}
	}

	public void Pause()
	{
		for (int i = this.Length - 1; i >= 0; --i)
		{
			this.sources[i].Pause();
		}
	}

	public void UnPause()
	{
		for (int i = this.Length - 1; i >= 0; --i)
		{
			this.sources[i].UnPause();
		}
	}

	// Init the sources list of AudioSources
	private void CreateMusicSources() {
		this.sources = new AudioSource[sourceCount];
		for (int i = 0; i < this.sources.Length; ++i) {
			GameObject sourceObject = 
				new GameObject(string.Format("_{0} Music Player {1}", this.type.ToString(), i));
			this.sources[i] = sourceObject.AddComponent<AudioSource>();
			this.SetupMusicSource(this.sources[i]);
		}
	}

	// Set some defaults for a newly made music source
	private void SetupMusicSource(AudioSource source) {
		source.transform.SetParent(parent);
		source.volume = 0;
		source.bypassEffects = true;
		source.bypassReverbZones = true;
		// The sources ignore listener pause and listener volume, so only this provider's own
		// volume settings control how loud they are.
		source.ignoreListenerPause = true;
		source.ignoreListenerVolume = true;
		source.loop = this.shouldLoop;
	}

	public MusicSourceType m_Type { get { return type; } }
	public AudioClip Clip { get { return CurrentMusicSource.clip; } }
	public bool HasClip { get { return CurrentMusicSource.clip; } }
	public float Volume { get { return CurrentMusicSource.volume; } }
	public int Length { get { return this.sourceCount; } }
	/// <summary>
	/// True from PlayOneShotMusicClip until accentTime has passed.
	/// </summary>
	public override bool IsInAccent { get { return (Time.unscaledTime <= accentTime); } }
	public override AudioSource CurrentMusicSource { get { return (sources == null || sources.Length <= 0) ? null : sources[currentIndex]; } }
	/// <summary>
	/// Wraps to index 0 after the last source, so with two sources it is always the other one.
	/// </summary>
	public override AudioSource NextMusicSource { get { return (currentIndex >= sources.Length-1) ? sources[0] : sources[currentIndex + 1]; } }

	static ILogger m_Logger = new Logger(Debug.unityLogger);
} //class
} //namespace
