/*
 * Moves the camera each frame to a target position plus a random shake offset. Awake records the
 * start position, sets the static m_Camera, adds an AudioListener and subscribes to shake and
 * special-begin events; OnDestroy unsubscribes them. Shake turns an event's magnitude and duration
 * into a capped shake state. ShakeState_Update decays that shake linearly, while the
 * CameraTrackHandler, when assigned, refreshes targetPos. Update then places the camera at
 * targetPos offset by the current shake vector.
 */
using UnityEngine;

namespace Briralio
{
    [RequireComponent(typeof(Camera))]
	public class GameCamera : MonoBehaviour
    {
		public static Camera m_Camera { get; private set; }
		private GameStateType m_GameState { get { return GameManager.m_GameState; } }

		[SerializeField] private CameraTrackHandler tracking;

		private Transform cameraParentTransform;

		private float magnitude;
		private float duration;
		private float elapsed;
		private bool isShaking;

		private Vector3 targetPos;
		private Vector2 shakeVector;
		private const float MAX_SHAKE_MAGNITUDE = 0.2f;

		private float ShakeMultiplier
		{
			get
			{
				return ServiceLocator<CameraShakeProvider>.GetService().GetRumble01();
			}
		}

		public Vector3 TargetPos { get { return targetPos; } }
        /// <summary>
        /// Static, so it reads whichever GameCamera last ran Awake; it returns zero before any has.
        /// </summary>
        public static Vector2 Position { get { return m_Camera ? new Vector2(m_Camera.transform.position.x, m_Camera.transform.position.y) : Vector2.zero; } }

		private void Awake()
		{
			targetPos = transform.position;

			gameObject.AddComponent<AudioListener>();

			m_Camera = GetComponent<Camera>();

			EventManager.AddGlobalListener<CameraShakeEvent>(HandleOnCameraShake);
			EventManager.AddGlobalListener<SpecialBeginEvent>(HandleOnAbilityBegin);
			EventManager.AddGlobalListener<SpecialEndEvent>(HandleOnAbilityEnd);
		}

		private void OnDestroy()
		{
			EventManager.RemoveGlobalListener<CameraShakeEvent>(HandleOnCameraShake);
			EventManager.RemoveGlobalListener<SpecialBeginEvent>(HandleOnAbilityBegin);
			EventManager.RemoveGlobalListener<SpecialEndEvent>(HandleOnAbilityEnd);
		}

		private void Update()
		{
			// Shake time ramps in after a level load: the factor is timeSinceLevelLoad squared,
			// clamped to 1. At 0.5 s only a quarter of the unscaled delta is used. Because the
			// delta is unscaled, shakes keep running while timeScale is 0.
			float fDelta = Time.unscaledDeltaTime * Mathf.Clamp01(Mathf.Pow(Time.timeSinceLevelLoad, 2.0f));
			float deltaTime = Time.smoothDeltaTime;

			if (isShaking) ShakeState_Update(fDelta);

			if (tracking) NormalState_Update(deltaTime);

            // The shake is added on top of targetPos rather than written into it, so the tracked
            // position is never disturbed by the shake.
            transform.position = targetPos + new Vector3(shakeVector.x, shakeVector.y, 0.0f);
        }

		private void NormalState_Update(float deltaTime)
		{
			tracking.m_Update(deltaTime);
			SetTargetPosition(tracking.TargetPosition);
		}

		private void ShakeState_Enter()
		{
			elapsed = 0.0f;
			isShaking = true;
		}

		private void ShakeState_Update(float deltaTime)
		{
			if (elapsed < duration)
			{
				elapsed += deltaTime;
				float percentComplete = elapsed / duration;

				// damper falls from 1 to 0 as elapsed nears duration, so each axis's random value
				// in [-1,1] is scaled down linearly. Halfway through, an axis is at most magnitude
				// * 0.5 * rumble.
				float damper = 1.0f - percentComplete;

				float x = Random.value * 2.0f - 1.0f;
				float y = Random.value * 2.0f - 1.0f;

				x *= magnitude * damper * ShakeMultiplier;
				y *= magnitude * damper * ShakeMultiplier;

				shakeVector = new Vector2(x, y);
			}
			else
			{
				ShakeState_Exit();
			}
		}

		private void ShakeState_Exit()
		{
			isShaking = false;
			shakeVector = Vector3.zero;
			// Resetting duration to 0 lets the next Shake's Max against the old duration start
			// fresh.
			duration = 0.0f;
		}

		private void HandleOnCameraShake(CameraShakeEvent e)
		{
			Shake(e.Magnitude, e.Duration);
		}

		private void HandleOnAbilityBegin(GameEvent e)
		{
			Shake(0.15f, 0.5f);
		}

		private void HandleOnAbilityEnd(GameEvent e)
		{

		}

		internal void SetTargetPosition(Vector3 pos)
		{
			targetPos = pos;
		}

		private void Shake(float magnitude = 0.15f, float _duration = 0.5f)
		{
			// Dividing by 0.005 means any input of 0.04 or more saturates. The default 0.15
			// becomes 30, InverseLerp clamps that to 1, and the result is a minimum of 1 s and the
			// 0.2 cap. An input of 0.02 becomes 4, giving a factor of 0.5, at least 0.5 s and a
			// magnitude of 0.1.
			magnitude /= (MAX_SHAKE_MAGNITUDE / 40.0f);
			float clampedMagnitudeFactor = Mathf.InverseLerp(0.0f, 8.0f, magnitude);
			float minimumDuration = clampedMagnitudeFactor * 1.0f;
			_duration = Mathf.Max(minimumDuration, _duration);

			clampedMagnitudeFactor *= MAX_SHAKE_MAGNITUDE;
			// Duration only grows, so a new shake during a running one cannot shorten it. Its
			// magnitude does replace the old one, though, and elapsed restarts at zero.
			duration = Mathf.Max(duration, _duration);

			this.magnitude = clampedMagnitudeFactor;

			ShakeState_Enter();
		}

		public void SetFixedAspect(Vector2 aspect)
		{
			// No fixed aspect is applied when there is no game state, or in the menu, player
			// select and highscore states.
			switch (m_GameState)
			{
				case GameStateType.None:
				case GameStateType.MenuScene:
				case GameStateType.PlayerSelect:
				case GameStateType.Highscores:
					return;
			}

			if (isActiveAndEnabled && m_Camera)
				m_Camera.SetFixedAspect(aspect);
		}

	}
}
