/*
 * Buffers particle requests in a static 64-slot ring shared by all instances. Each m_Update plays
 * one pending request through the LoadEffect and PlayEffect hooks, then advances head. In this
 * class those hooks load and play nothing, so subclasses supply both.
 */
using UnityEngine;

namespace Briralio {
public class ParticleFXProvider : Service {
	private ParticleTypeDictionaryDatabase _database;
	private const string FILE_NAME = "Particles";

	//CONSTANTS
	protected const int MAX_PENDING = 64; //effects queue size(you can change this)

	//QUEUE
	protected struct PlayMessage
	{
		public ParticleType id;
		public Vector2 pos;
		public int amount;
		public PlayMessage(ParticleType type, Vector2 pos, int amount = 1)
		{
			this.id = type;
			this.pos = pos;
			this.amount = amount;
		}
	}

	protected static PlayMessage[] pending = new PlayMessage[MAX_PENDING];
	protected static int head, tail;

	//Particle Effect Profile Database
	protected ParticleTypeDictionaryDatabase m_Database
	{
		get
		{
			if (_database == null)
				_database = 
					Resources.Load<ParticleTypeDictionaryDatabase>(FILE_NAME);
			return _database;
		}
	}

	public ParticleFXProvider()
	{
	}

	//plays any particle effects in the queue
	public void m_Update()
	{
		// head == tail means nothing is pending; otherwise one entry is consumed per call, so a
		// backlog drains one request per frame.
		if (head == tail)
			return;
		ParticleSystemHandler effect = LoadEffect(pending[head].id);
		this.PlayEffect (effect, pending[head].pos, pending[head].amount);
		head = (head + 1) % MAX_PENDING;
	}

	protected virtual ParticleSystemHandler LoadEffect(ParticleType id) { return null; }

	public virtual void EnqueueEffect(ParticleType id, Vector2 pos, int count = 1, bool emitOutOfView = false) {}

	public virtual void PlayEffect(ParticleSystemHandler effect, Vector2 pos, int count = 1, int priority = 1) {}

	public virtual void StopAllEffects() {}

	public override void Cleanup () {}
} //class

} //namespace
