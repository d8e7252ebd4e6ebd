using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Plays queued sounds through a pool of AudioSources on one GameObject kept across scene loads.
	/// Clips come from the "Audio" database.
	/// </summary>
	public class SFXProvider_Standard : SFXProvider
	{
		private const string FILE_NAME = "Audio";
		private const string GO_NAME = "SFX Service";
		/// <summary>
		/// The ring holds at most MAX_PENDING - 1 requests; head == tail means empty.
		/// </summary>
		private const int MAX_PENDING = 32;
		private const int SOURCE_COUNT = 16;

		private struct PlayMessage
		{
			public SoundType id;
			public float volume;
			public float pitch;
			public float pan;
		}

		private PlayMessage[] pending = new PlayMessage[MAX_PENDING];
		private int head, tail;

		private AudioTypeDictionaryDatabase _database;
		private GameObject gameObject;
		private AudioSource[] sources;
		private int nextSource;

		private AudioTypeDictionaryDatabase m_Database
		{
			get
			{
				if (_database == null)
					_database = Resources.Load<AudioTypeDictionaryDatabase>(FILE_NAME);
				return _database;
			}
		}

		public SFXProvider_Standard()
		{
			gameObject = new GameObject(GO_NAME);
			Object.DontDestroyOnLoad(gameObject);

			sources = new AudioSource[SOURCE_COUNT];
			for (int i = 0; i < sources.Length; ++i)
			{
				sources[i] = gameObject.AddComponent<AudioSource>();
			}
		}

		public override void Cleanup()
		{
			Object.Destroy(gameObject);
		}

		public override void EnqueueSound(SoundType type, float volume = 1f, float pitch = 1f)
		{
			Enqueue(type, 0f, volume, pitch);
		}

		/// <summary>
		/// Pans by where pos falls across the main camera's view: the edges give -panFactor and panFactor.
		/// </summary>
		public override void EnqueueSound(SoundType type, Vector2 pos, float volume = 1f, float pitch = 1f)
		{
			Camera cam = Camera.main;
			float pan = cam ? Mathf.Clamp(cam.WorldToViewportPoint(pos).x * 2f - 1f, -1f, 1f) * panFactor : 0f;
			Enqueue(type, pan, volume, pitch);
		}

		private void Enqueue(SoundType type, float pan, float volume, float pitch)
		{
			if (type == SoundType.None)
				return;

			// A type already queued this frame is merged into its entry: the louder volume wins and
			// the pitches are averaged.
			for (int i = head; i != tail; i = (i + 1) % MAX_PENDING)
			{
				if (pending[i].id == type)
				{
					pending[i].volume = Mathf.Max(volume, pending[i].volume);
					pending[i].pitch = (pitch + pending[i].pitch) / 2f;
					return;
				}
			}

			// A full ring drops the request.
			int newTail = (tail + 1) % MAX_PENDING;
			if (newTail == head)
				return;

			pending[tail] = new PlayMessage { id = type, volume = volume, pitch = pitch, pan = pan };
			tail = newTail;
		}

		/// <summary>
		/// Plays everything queued since the last update.
		/// </summary>
		public override void m_Update()
		{
			for (; head != tail; head = (head + 1) % MAX_PENDING)
			{
				AudioClipSet set = m_Database ? m_Database.GetElementAt(pending[head].id) : null;
				if (!set)
					continue;

				AudioClip clip = set.GetRandomClip();
				if (!clip)
					continue;

				AudioSource source = GetSource();
				source.clip = clip;
				source.volume = set.Volume * pending[head].volume * globalVolume;
				source.pitch = set.GetRandomPitch() * pending[head].pitch;
				source.panStereo = pending[head].pan;
				source.Play();
			}
		}

		/// <summary>
		/// The first idle source from the round-robin position; when all are busy, the one there is
		/// cut off.
		/// </summary>
		private AudioSource GetSource()
		{
			for (int i = 0; i < sources.Length; ++i)
			{
				AudioSource source = sources[(nextSource + i) % sources.Length];
				if (!source.isPlaying)
				{
					nextSource = (nextSource + i + 1) % sources.Length;
					return source;
				}
			}
			AudioSource oldest = sources[nextSource];
			nextSource = (nextSource + 1) % sources.Length;
			return oldest;
		}
	}
}
