/*
 * Moves the camera along a stage to follow the player entities in targets, which global events
 * keep current: players join on PlayerAddedEvent and ReviveEvent and leave on DeathEvent. An
 * external caller drives m_Update with a delta time; it averages the targets, stops the camera
 * reversing left, or clamps it inside the active battle area, then takes y from the stage.
 * BattleAreaBegin and BattleAreaEnd events set and clear battleArea, which m_Update reads each
 * call. Awake must run before m_Update, because it caches the components that the update and zoom
 * code read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Briralio
{
	public class CameraTrackHandler : MonoBehaviour
	{
		[Space]
		[SerializeField]
		List<Entity> targets = new List<Entity>(2);
		[Space]
		[SerializeField]
		Vector2 trackingSpeed = Vector2.one * 5;
		[SerializeField]
		Vector2 offset = Vector2.up;

		[Header("Ortho Zoom Range")]
		[SerializeField]
		Vector2 zoomRange = new Vector2(3, 5);

		/// <summary>
		/// Smoothed per-axis velocity, carried between calls so SmoothDamp can ease changes in
		/// direction.
		/// </summary>
		private Vector2 lastTargetDir;
		private Vector2 lastTargetDirVelocity;
		private Camera m_Camera;
		/// <summary>
		/// Camera position accumulated by m_Update, seeded from the transform in Awake.
		/// </summary>
		private Vector3 targetPos;
		/// <summary>
		/// Camera x after the last update; outside battle, center.x never drops below it.
		/// </summary>
		private float lastXPos;
		private float trackingSpeedMultiplier = 1.0f;

		BattleArea battleArea;

		HorizontalFOVLock fovLock;

		/// <summary>
		/// The speed multiplier when the screen is locked in battle.
		/// </summary>
		const float BATTLE_TRACKING_SPEED_MULTIPLIER = 1.0f;

		void OnEnable()
		{

		}

		void OnDisable()
		{

		}

		void Awake()
		{
			targetPos = transform.position;
			fovLock = GetComponent<HorizontalFOVLock>();
			m_Camera = GetComponent<Camera>();

			EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
			EventManager.AddGlobalListener<PlayerAddedEvent>(HandleOnPlayerAdded);
			EventManager.AddGlobalListener<BattleAreaBeginEvent>(HandleOnBattleAreaBegin);
			EventManager.AddGlobalListener<BattleAreaEndEvent>(HandleOnBattleAreaEnd);
			EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
			EventManager.AddGlobalListener<ReviveEvent>(HandleOnRevive);
		}

		void Start()
		{
		}

		/// <summary>
		/// Removes the same six listeners Awake registered.
		/// </summary>
		void OnDestroy()
		{
			EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
			EventManager.RemoveGlobalListener<BattleAreaBeginEvent>(HandleOnBattleAreaBegin);
			EventManager.RemoveGlobalListener<BattleAreaEndEvent>(HandleOnBattleAreaEnd);
			EventManager.RemoveGlobalListener<PlayerAddedEvent>(HandleOnPlayerAdded);
			EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
			EventManager.RemoveGlobalListener<ReviveEvent>(HandleOnRevive);
		}

		public void m_Update(float deltaTime)
		{
			// Once the last target dies the camera stays where it is until a player is added or
			// revived.
			if (!isActiveAndEnabled || targets.Count == 0)
			{
				return;
			}

			trackingSpeedMultiplier = 1.0f;

			// Calculate the center point and get the furthest back open target.
			Vector3 furthestBack = Vector3.one * float.MaxValue;
			Vector2 center = Vector2.zero;

			for (int i = targets.Count - 1; i >= 0; i--)
			{
				if (furthestBack.x > targets[i].Position.x)
				{
					furthestBack = targets[i].Position;
				}
				center += new Vector2(targets[i].Position.x, targets[i].Position.y);
			}
			// Two targets at x=2 and x=6 give center.x=4.
			center /= targets.Count;

			// if there's no valid battle area then don't restrain but also don't reverse
			if (!battleArea)
			{
				// Prevent the camera from reversing back
				center.x = Mathf.Max(lastXPos, center.x);
			}
			else
			{
				// battle always restrains
				trackingSpeedMultiplier = BATTLE_TRACKING_SPEED_MULTIPLIER;
				// Clamp <center> to be within the horizontal bounds of the battle area.
				Camera cam = GameCamera.m_Camera;
				float size = cam.orthographicSize;
				float width = cam.aspect * size;

				// The half-width is the ortho size times aspect, so the camera edge stays inside
				// the bounds. With size 5, aspect 1.6 and bounds 0..20 the range is 8..12.
				float minClamp = battleArea.m_Bounds.min.x + width;
				float maxClamp = battleArea.m_Bounds.max.x - width;
				// When the area is narrower than the view, minClamp becomes the area's x, and
				// maxClamp follows if it is still lower. With bounds 0..10 and width 8, the range
				// is 8..2; at area x=5 both ends become 5, so center pins there.
				if (maxClamp < minClamp)
				{
					minClamp = battleArea.Position.x;
				}
				if (minClamp > maxClamp)
				{
					maxClamp = battleArea.Position.x;
				}
				float isBetween = Mathf.Clamp(center.x, minClamp, maxClamp);
				center = new Vector2(isBetween, center.y);
			}

			center += offset;

			// The stage height at this x replaces the averaged and offset y. The FOV lock's add-on
			// then shifts it.
			center.y = StageManager.GetYPositionFromX(center.x);
			center.y += fovLock.YPosAddOn;

			// Calculate the new target
			Vector2 targetDir = Vector2.zero;

			if (center.x > transform.position.x)
			{
				// Each axis moves by the signed gap capped at 1. A gap of 0.4 gives 0.4 and a gap
				// of 3 gives 1, so with trackingSpeed 5 the top speed is 5 units per second.
				targetDir.x = Mathf.Clamp01(center.x - transform.position.x);
			}
			else if (center.x < transform.position.x)
			{
				targetDir.x = -Mathf.Clamp01(transform.position.x - center.x);
			}

			if (Mathf.Approximately(targetDir.x, 0.0f))
			{
				targetDir.x = 0.0f;
			}

			if (center.y > transform.position.y)
			{
				targetDir.y = Mathf.Clamp01(center.y - transform.position.y);
			}
			else if (center.y < transform.position.y)
			{
				targetDir.y = -Mathf.Clamp01(transform.position.y - center.y);
			}

			if (Mathf.Approximately(targetDir.y, 0.0f))
			{
				targetDir.y = 0.0f;
			}

			targetDir *= trackingSpeedMultiplier;
			targetDir *= trackingSpeed;

			//y-tracking is halved during battle sections
			targetDir.y *= (battleArea ? 0.5f : 1.0f);

			// Smooth damping
			lastTargetDir = Vector2.SmoothDamp(lastTargetDir, targetDir, ref lastTargetDirVelocity, deltaTime);

			// Apply our tracked vector
			targetPos.x += lastTargetDir.x * deltaTime;
			// This integrates the smoothed velocity into targetPos rather than reading the
			// transform back.
			targetPos.y += lastTargetDir.y * deltaTime;

			transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
			lastXPos = transform.position.x;
		}

		public void FixedCameraFollowSmooth(Camera cam, Transform t1, Transform t2)
		{
			// How many units should we keep from the players
			float zoomFactor = 1.5f;
			// Slerp with a fixed 0.8 covers most of the remaining path each call. The snap below
			// ends the approach once within 0.05 units.
			float FollowTimeDelta = 0.8f;

			// Midpoint we're after
			Vector3 MidPoint = (t1.position + t2.position) / 2f;

			// Distance between objects
			float distance = (t1.position - t2.position).magnitude;

			// Move camera a certain distance
			Vector3 cameraDestination = MidPoint - cam.transform.forward * distance * zoomFactor;

			// Adjust ortho size if we're using one of those
			if (cam.orthographic)
			{
				// The camera's forward vector is irrelevant, only this size will matter
				cam.orthographicSize = distance;
			}

			cam.transform.position = Vector3.Slerp(cam.transform.position, cameraDestination, FollowTimeDelta);

			// Snap when close enough to prevent annoying slerp behavior
			if ((cameraDestination - cam.transform.position).magnitude <= 0.05f)
				cam.transform.position = cameraDestination;
		}

		public float GetDistanceToViewTargets()
		{
			float distance = zoomRange.x;
			Vector3 furthestBack = Vector3.one * float.MaxValue;
			Vector2 center = Vector2.zero;
			float maxDist = 0.0f;

			for (int i = targets.Count - 1; i >= 0; i--)
			{
				if (furthestBack.x > targets[i].Position.x)
				{
					furthestBack = targets[i].Position;
				}
				// Sums half of each gap between neighbours in list order. Gaps of 4 and 6 across
				// three targets give 5, and dividing by 2 gives 2.5.
				maxDist += 0.5f * (i == 0 ? 0.0f : Vector2.Distance(targets[i].Position, targets[i - 1].Position));
				center += new Vector2(targets[i].Position.x, targets[i].Position.y);
			}
			center /= Mathf.Max(1, targets.Count);
			maxDist /= Mathf.Max(1, targets.Count - 1);

			// A perspective camera always gets zoomRange.x back.
			if (m_Camera.orthographic)
			{
				distance = maxDist;
			}
			return distance;
		}

		private float MoveToward(float curr, float targ, float accel)
		{
			// Returns curr unchanged when it already approximately equals targ.
			if (Mathf.Approximately(targ, curr))
			{
				return curr;
			}

			float signA = Mathf.Sign(targ - curr);
			curr += accel * signA;

			float signB = Mathf.Sign(curr - targ);

			return Mathf.Approximately(signB, signA) ? curr : targ;
		}

		private void UpdateOrthoZoom(float deltaTime)
		{
			// Moves a fraction deltaTime*0.5 toward the clamped distance each call, for example
			// 0.008 at a delta of 0.016.
			m_Camera.orthographicSize = Mathf.Lerp(m_Camera.orthographicSize, Mathf.Clamp(GetDistanceToViewTargets(), zoomRange.x, zoomRange.y), deltaTime * 0.5f);
		}

		void HandleOnStageComplete(GameEvent e)
		{
			// Disabling makes isActiveAndEnabled false, so m_Update stops moving the camera.
			this.enabled = false;
		}

		void HandleOnBattleAreaBegin(BattleAreaBeginEvent e)
		{
			battleArea = e.Area;
		}

		void HandleOnBattleAreaEnd(BattleAreaEndEvent e)
		{
			// Only the area that began clears battleArea, so a late end from an older area leaves
			// a newer one active.
			if (battleArea == e.Area)
			{
				battleArea = null;
			}
		}

		void HandleOnPlayerAdded(PlayerAddedEvent e)
		{
			if (targets.Contains(e.m_Player))
			{
				return;
			}

			targets.Add(e.m_Player);
		}

		void HandleOnRevive(ReviveEvent e)
		{
			// Non-player victims and players already tracked are ignored, so no entity is added
			// twice.
			if (!e.Victim.IsPlayer || targets.Contains(e.Victim))
			{
				return;
			}

			targets.Add(e.Victim);
		}

		void HandleOnDeath(DeathEvent e)
		{
			if (!e.Victim.IsPlayer || !targets.Contains(e.Victim))
			{
				return;
			}

			targets.Remove(e.Victim);
		}

		public Vector3 TargetPosition
		{
			get { return targetPos; }
		}

		public Vector2 Offset
		{
			get { return offset; }
		}

	}
}
