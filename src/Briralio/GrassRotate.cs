/*
 * Tilts a grass sprite away from grounded, live actors standing on it and plays a rustle sound
 * when a new one steps in. Unity's visibility callbacks limit work to visible grass. Every sixth
 * frame, staggered by entity ID, a box overlap finds characters and averages their positions into
 * a target tilt. Every frame, the sprite's Z rotation eases toward that target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	public class GrassRotate : MonoBehaviour
	{
		[SerializeField] private Entity entity;
		[SerializeField] private SpriteRenderer spriteRenderer;
		[SerializeField] private Vector2 size = new Vector2(1f, 0.5f);

		/// <summary>
		/// At most five colliders are examined per check.
		/// </summary>
		private Collider2D[] hits = new Collider2D[5];
		private Vector3 defaultLocalEuler;
		private Vector3 targetEuler;
		private float targetTilt;
		
		private HashSet<Collider2D> occupants = new HashSet<Collider2D>();
		/// <summary>
		/// Counts down only during evaluations; a sound can play once it reaches 0, and playing
		/// resets it to 0.5 s.
		/// </summary>
		private float sfxTimer = SFX_DURATION;

		private const float SFX_DURATION = 0.5f;
		private const float LEAN_AMOUNT = 15;
		private const float SPEED = 3;

		public Entity m_Entity => entity;
		public SpriteRenderer m_SpriteRenderer => spriteRenderer;
		
		private void Awake()
		{
			defaultLocalEuler = spriteRenderer ? spriteRenderer.transform.localEulerAngles : Vector3.zero;
			targetTilt = defaultLocalEuler.z;
			enabled = false;
		}

		private void OnDestroy()
		{
		}

		private void OnBecameVisible()
		{
			enabled = true;
		}

		private void OnBecameInvisible()
		{
			enabled = false;
		}

		private void Update()
		{
			float deltaTime = Time.smoothDeltaTime;

			// Offsetting the frame count by the ID spreads grass checks across frames instead of
			// running them all together.
			if ((Time.frameCount + entity.m_ID) % 6 == 0)
			{
				m_Update(deltaTime);
			}
			
			// Moves a fraction of 3 × deltaTime toward the target each frame, so the lean eases in
			// rather than snapping.
			targetEuler.z = Mathf.Lerp(targetEuler.z, targetTilt, SPEED * deltaTime);
			spriteRenderer.transform.localEulerAngles = targetEuler;
		}

		internal void m_Update(float deltaTime)
		{
			// Return to default Z-axis rotation if there are no occupants
			if (Physics2D.OverlapBoxNonAlloc(m_Entity.Position, size, 0, hits, Masks.Character) != 0)
			{
				Evaluate(deltaTime);
			}
			else
			{
				// No characters in the box: forget occupants and return to the resting angle.
				occupants.Clear();
				targetTilt = defaultLocalEuler.z;
			}
		}

		private void Evaluate(float deltaTime)
		{
			bool evaluationFound = false;
			int evaluationCount = 0;
			Vector3? avg = null;

			// Snapshot taken before counted entries are cleared below, and it becomes the occupant
			// set used to spot newcomers on the next check.
			HashSet<Collider2D> sweepHits = new HashSet<Collider2D>(hits);
			for (int i = 0; i < hits.Length; i++)
			{
				if (!hits[i]) continue;
				
				Actor actor = EntityManager.GetActorByCollider(hits[i]);
				if (!actor || !actor.isActiveAndEnabled || !actor.IsAlive || !actor.IsGrounded || !actor.HasEnteredStage)
				{
					continue;
				}

				// A collider not seen in the previous set counts as a new arrival and can trigger
				// the sound.
				if (occupants.Add(hits[i]))
				{
					evaluationFound = true;
				}

				// avg position of all evaluated occupants
				avg = avg.HasValue ? avg + new Vector3(hits[i].transform.position.x, hits[i].transform.position.y, 0) : hits[i].transform.position;
				
				// clear this data so it isn't in the next evaluation
				hits[i] = null;
				
				evaluationCount++;
			}

			// finish calc for average position
			if (evaluationCount > 0)
			{
				avg = avg / evaluationCount;
			}
			else
			{
				return;
			}

			// calculate dot with the bush and occupants
			Vector3 dir = m_Entity.Position3D - avg.Value;
			dir.z = 0;
			
			dir.Normalize();
			// An occupant directly left of the grass gives dir (1, 0) and dot -1, so the target is
			// the resting angle minus 15 degrees. One directly below gives dot 0 and no lean.
			float dot = -Vector3.Dot(Vector3.right, dir);
			
			targetTilt = defaultLocalEuler.z + LEAN_AMOUNT * dot;
			occupants = sweepHits;
			
			if (evaluationFound)
			{
				PlayGrassSFX();
			}

			// Decremented after the sound check, so a sound that just played still has its full
			// 0.5 s cooldown to run.
			sfxTimer -= deltaTime;
		}

		private void PlayGrassSFX()
		{
			if (sfxTimer <= 0)
			{
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GrassStep, m_Entity.Position, 1.0f, 1.0f);
				sfxTimer = SFX_DURATION;
			}
		}
	}
}
