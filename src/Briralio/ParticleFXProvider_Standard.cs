/*
 * Instantiates one particle handler per database entry under a persistent object at construction
 * and reuses them for every request. Requests are filtered by camera view and merged when type and
 * position match. They are later emitted from the cached handler at the requested point.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace Briralio {
public class ParticleFXProvider_Standard : ParticleFXProvider {
	private const string GO_NAME = "Standard Particle FX Service";

	private struct ParticleSystemEmitInfo
	{
		public ParticleSystem source;
		public int priority;
	}

	private ParticleSystemEmitInfo[] particleHandlers;
	private Dictionary<ParticleType, ParticleSystemHandler> particleLookup;

	public ParticleFXProvider_Standard()
	{
		GameObject go = new GameObject (GO_NAME);
		GameObject.DontDestroyOnLoad (go);

		particleLookup = new Dictionary<ParticleType, ParticleSystemHandler>( new ParticleTypeComparer());
		for (int i = 0; i < m_Database.Count; ++i)
		{
			Setup (m_Database.GetKeyAt(i), go.transform);
		}
	}

	private void Setup(ParticleType type, Transform parent)
	{
		ParticleSystemHandler handler = 
			UnityEngine.Object.Instantiate(m_Database.GetElementAt(type), parent);
		// Dictionary.Add throws if the database holds the same key twice under
		// ParticleTypeComparer.
		particleLookup.Add (type, handler);
	}

	protected override ParticleSystemHandler LoadEffect(ParticleType id)
	{
		ParticleSystemHandler handler;
		if (particleLookup.TryGetValue (id, out handler))
		{
			return handler;
		}
		// An unknown type falls back to the base, which returns null, and PlayEffect then skips
		// it.
		return base.LoadEffect (id);
	}

	public override void EnqueueEffect (ParticleType id, Vector2 pos, int count = 1, bool emitOutOfView = false)
	{
		// None and off-screen positions are dropped unless emitOutOfView is set.
		if (id == ParticleType.None || (!emitOutOfView && !pos.IsWithinCameraView()))
			return;

		for (int i = head; i != tail; i = (i + 1) % MAX_PENDING)
		{
			if (pending[i].id == id && pos == pending[i].pos )
			{
				// The same type at the exact same position adds to the count: two requests of 3 at
				// one point emit 6.
				pending[i].amount += count;
				return;
			}
		}

		pending [tail].id = id;
		pending [tail].pos = pos;
		pending [tail].amount = count;
		tail = (tail + 1) % MAX_PENDING;
	}

	public override void PlayEffect (ParticleSystemHandler effect, Vector2 pos, int count = 1, int priority = 1)
	{
		if (!effect)
			return;

		// Keeps the handler's own z, so only x and y come from the request.
		effect.Emit (new Vector3(pos.x, pos.y, effect.transform.position.z), count);
	}

	public override void StopAllEffects ()
	{
		
	}
} //class
} //namespace
