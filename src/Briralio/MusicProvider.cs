/*
 * Queues music requests in a fixed ring buffer and, on each m_Update, takes one request, resolves
 * it to a clip set from a lazily loaded database and hands a random clip to PlayClip. It then
 * fades the current source toward the target volume and drains the next one. The buffer, its head
 * and tail indices, the current music type and the global volume are static, so every instance
 * shares them. Subclasses supply the sources, channel lookup and playback; in this class those
 * hooks are empty or return null, so the base class only tracks state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using System.Collections.Generic;
using CUDLR;
namespace Briralio {

[System.Serializable]
public class MusicProvider : Service {
	//CONSTANTS
	private MusicTypeDictionaryDatabase _database;
	private static MusicType currentMusicType = MusicType.None;
	/// <summary>
	/// Slots from head up to, but not including, tail are pending; head == tail means the queue is
	/// empty, and both indices wrap modulo MAX_PENDING.
	/// </summary>
	protected static PlayMessage[] pending = new PlayMessage[MAX_PENDING];
	private const string FILE_NAME = "Music";
	protected const int MAX_PENDING = 6; //song queue size (you can change this)
	private const int VOL_LEVELS = 10; //number of volume steps

	//FSM MANAGEMENT
	private FSM<float> fsm;
	private Dictionary<int, FSMState<float>> fsmStateLookup;

	//head & tail
	protected static int head, tail;
	protected static int volumeLevel;
	protected static float globalVolume = 1f;

	private float targetMusicVolume = 1f;

	//QUEUE
	protected struct PlayMessage
	{
		public MusicType id;
		public float volume;
		public float pitch;
		public PlayMessage(MusicType type, float vol = 1f, float pitch = 1f)
		{
			this.id = type;
			this.volume = vol;
			this.pitch = pitch;
		}
	}

	//Music Profile Database
	protected MusicTypeDictionaryDatabase m_Database
	{
		get
		{
			// Loaded from Resources on first access and cached; a failed load stays null and is
			// tried again on the next access.
			if (_database == null)
				_database = Resources.Load<MusicTypeDictionaryDatabase>(FILE_NAME);
			return _database;
		}
	}

	protected Queue<PlayMessage> interruptQueue { get; private set; }
	protected Queue<PlayMessage> musicQueue { get; private set; }

	/// <summary>
	/// The clip-set volume stored by PlayClip times the global volume, e.g. 0.8 × 0.5 gives 0.4.
	/// </summary>
	protected float TargetMusicVolume { get { return targetMusicVolume * globalVolume; } }

	public static MusicType CurrentMusicType { get { return currentMusicType; } }

	public MusicProvider()
	{
		interruptQueue = new Queue<PlayMessage>();
		musicQueue = new Queue<PlayMessage>();

		// Goes through the virtual EnqueueMusic, so a subclass override runs here before the
		// subclass constructor body.
		EnqueueMusic (currentMusicType);
	}
		
	public void m_Update()
	{
		this.ProcessQueue();
		this.Fading(Time.unscaledDeltaTime);
	}
		
	//deals with the queue and plays the pending music
	private void ProcessQueue()
	{
		//if there is nothing to be played leave
		if (head == tail)
			return;

		// In demo mode the pending entry is not played, but head still advances past it.
		if (m_GameMode != GameMode.Demo)
		{
			//get the sound clip to be played and set the current music type
			AudioClipSet music = LoadClipSet (pending[head].id);
			currentMusicType = pending[head].id;

			//if the sound clip is valid
			if (music)
			{
				int channel = FindOpenChannel (music.Priority);

				// no open channels - wait till one opens up!
				if (channel == -1)
					return;

				//get a random sound clip and then play it
				PlayClip(music.GetRandomClip(), channel, music.GetRandomPitch() * pending[head].pitch, music.Volume * pending[head].volume, 1);
			}
		}
		// Also reached when the clip set fails to load, so a request that cannot load is dropped.
		head = (head + 1) % MAX_PENDING;
	}

	private void Fading(float deltaTime)
	{
		if (IsInAccent || !CurrentMusicSource)
			return;

		// Lerp with deltaTime as the factor closes that fraction of the gap each frame, about 1.7%
		// per frame at 60 fps, while the outgoing source loses one full unit of volume per second.
		CurrentMusicSource.volume = Mathf.Lerp (CurrentMusicSource.volume, TargetMusicVolume, deltaTime);
		NextMusicSource.volume -= deltaTime;
	}

	public void SetVolume01(float f)
	{
		f = Mathf.Clamp01(f);
		// Rounds up to a step: 0.35 becomes level 4, while globalVolume keeps the exact 0.35.
		volumeLevel = Mathf.CeilToInt (f * VOL_LEVELS);
		globalVolume = f;
	}

	public void SetVolumeLevel(int level)
	{
		SetVolume01 (level / (float)VOL_LEVELS);
	}

	public void NextVolumeLevel()
	{
		// Cycles through 0..VOL_LEVELS: from 10 it wraps to 0, which mutes the music.
		++volumeLevel;
		if (volumeLevel > VOL_LEVELS)
			volumeLevel = 0;
		this.SetVolumeLevel (volumeLevel);
	}

	public void PreviousVolumeLevel()
	{
		--volumeLevel;
		if (volumeLevel < 0)
			volumeLevel = VOL_LEVELS;
		this.SetVolumeLevel (volumeLevel);
	}

	protected void UpdateTargetMusicVol(float f)
	{
		targetMusicVolume = f;
	}

	public int GetVolumeLevel()
	{
		return volumeLevel;
	}

	public float GetVolume01()
	{
		return globalVolume;
	}

	protected void NextMusicIndex()
	{
		NextMusicSource.time = 0;
		NextSource();
	}

	protected AudioClipSet LoadClipSet(MusicType id)
	{
		return m_Database.GetElementAt(id);
	}

	protected virtual int FindOpenChannel(int priority) { return 0; }

	public override void Cleanup () { }
		
	protected virtual void PlayClip(AudioClip clip, int channel, float pitch = 1, float volume = 1, int priority = 1) { }

	public virtual void PlayOneShotMusicClip(MusicType clip, float pitch = 1, float volume = 1) { }

	protected virtual void NextSource() { }

	public virtual void EnqueueMusic(MusicType musicType, float pitch = 1, float volume = 1) {
		currentMusicType = musicType;
	}

	public virtual void PauseMusic() { }

	public virtual void ResumeMusic() {}

	public void EnqueueNextTrack()
	{
		EnqueueMusic (GetNextMusicTrackID());
	}

	private MusicType GetNextMusicTrackID()
	{
		// Walks MusicType in declaration order, skipping None, GameClear and accent types, and
		// returns the first eligible type after the current one. If the current type is last or
		// not eligible, it wraps to the first eligible type. With eligible A, B, C: current B
		// gives C, and current C gives A.
		System.Array types = System.Enum.GetValues(typeof(MusicType));
		MusicType? first = null;
		MusicType? result = null;
		bool found = false;
		foreach( MusicType id in types)
		{
			if (id == MusicType.None || id == MusicType.GameClear || id.IsAccent())
				continue;
			
			if (found)
			{
				if (id == currentMusicType)
					continue;
				else
				{
					result = id;
					break;
				}
			}
			else
			{
				if (!first.HasValue)
					first = id;
				if (currentMusicType == id )
				{
					found = true;
				}
			}
		}

		if (!result.HasValue)
		{
			result = first.Value;
		}

		return result.Value;
	}

	#region CONSOLE

	private GameMode m_GameMode { get { return GameManager.m_GameMode; } }

	[Command("play track", "play desired music track", true)]
	public static void PlayTrack_Console(string[] args)
	{
		if (args.Length < 1)
		{
			CUDLR.Console.Log("expected : object print <MusicType>");
		}
		else
		{
			string arg = args[0];
			try
			{
				// Enum.Parse here is case-sensitive and also accepts numeric strings; any parse
				// failure is caught and logged.
				MusicType type = (MusicType)System.Enum.Parse(typeof(MusicType), arg);
				ServiceLocator<MusicProvider>.GetService().EnqueueMusic(type);
			}
			catch
			{
				Debug.LogError(arg + " is not a valid MusicType");
			}
		}
	}

	#endregion

	#region PROPERTIES

	public virtual bool IsInAccent { get { return false; } }
	public virtual AudioSource CurrentMusicSource { get { return null; } }
	public virtual AudioSource NextMusicSource { get { return null; } }

	#endregion
} //class
} //namespace
