/*
 * Holds stage settings behind static getters that return defaults when no instance exists. It
 * samples a ground height curve by world x and announces itself with a StageManagerStartEvent in
 * Start. It can also spawn a configured particle just below each live entity grounded at stage
 * level, gated by a regulator. Gizmos draw the curve's keys in the editor.
 */
using UnityEngine;
using Briralio;

namespace Briralio {
	public class StageManager : Singleton<StageManager> {
		[SerializeField] private AnimationCurveHolder curveHolder;

		[Space]
		[SerializeField] private float defaultGroundLevel;

		[Header("•Classic 2-1 HACKS•")]
		[SerializeField] private bool shouldAlwaysUseMasks;
		[SerializeField] private ParticleType constantGroundedParticle;
		[SerializeField] private ParticleType groundLandEffectType;
		[SerializeField] private SoundType groundLandSoundType;

		private Regulator regulator;
		private const float CONSTANT_PARTICLE_DELAY = 0.125F;

		protected override void AwakeSetup() {
			// The regulator is created with a delay of 0.125, and Update spawns the grounded
			// particles only when it reports ready.
			regulator = new Regulator(CONSTANT_PARTICLE_DELAY);
		}
		protected override void Destroy() {
		}
		private void Start() {
			EventManager.QueueGlobalEvent(new StageManagerStartEvent(this));
		}
		private void Update() {
			// Setting constantGroundedParticle to None turns the grounded particles off entirely.
			if(!regulator.IsReady() || constantGroundedParticle == ParticleType.None) {
				return;
			}
			m_Update(Time.deltaTime);
		}
		protected void m_Update(float deltaTime) {
			for(int i = 0; i < EntityManager.Count; i++) {
				Entity entity = EntityManager.m_Observers[i];
				// The Unity object test also skips entities that have been destroyed but are still
				// listed.
				if(!entity || !entity.IsAlive || !entity.IsGroundedAtStageGroundLevel || !entity.HasEnteredStage) {
					continue;
				}
				// Spawns the particle 0.1 units below the entity's position.
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(constantGroundedParticle, entity.Position + (Vector2.up * -0.1F));
			}
		}
		
		/// <summary>
		/// Uses world x as the curve's time, and returns 0 when there is no instance or no curve
		/// holder.
		/// </summary>
		public static float GetYPositionFromX(float x) {
			if(!Singleton<StageManager>.IsInited || !Singleton<StageManager>.instance.curveHolder) {
				return 0F;
			}
			return Singleton<StageManager>.instance.curveHolder.Curve.Evaluate(x);
		}
		public static float GetYPositionFromGameCamera() {
			return GetYPositionFromX(GameCamera.Position.x);
		}
		
		private Vector3 GetVector(Keyframe key) {
			return GetVector(key.time, key.value);
		}
		private Vector3 GetVector(float time, float value) {
			return new Vector3(time, value, 0F);
		}
		private void OnDrawGizmos() {
			Gizmos.color = Color.magenta;
			// A line needs at least two keys. Each segment draws unit cubes at both ends, so
			// interior keys are drawn twice, with cubes at (key time, key value).
			if(curveHolder == null || curveHolder.Curve.keys.Length < 2) {
				return;
			}
			for(int i = 1; i < curveHolder.Curve.keys.Length; i++) {
				Gizmos.DrawWireCube(GetVector(curveHolder.Curve.keys[i - 1]), Vector3.one);
				Gizmos.DrawWireCube(GetVector(curveHolder.Curve.keys[i]), Vector3.one);
				Gizmos.DrawLine(GetVector(curveHolder.Curve.keys[i - 1]), GetVector(curveHolder.Curve.keys[i]));
			}
		}
		

		public static float GroundLevel {
			get {
				return Singleton<StageManager>.IsInited? Singleton<StageManager>.instance.defaultGroundLevel : 0F;
			}
		}
		public static ParticleType m_GroundLandEffectType {
			get {
				return Singleton<StageManager>.IsInited? Singleton<StageManager>.instance.groundLandEffectType : ParticleType.None;
			}
		}
		public static SoundType m_GroundLandSoundType {
			get {
				return Singleton<StageManager>.IsInited? Singleton<StageManager>.instance.groundLandSoundType : SoundType.None;
			}
		}
		public static bool ShouldAlwaysUseMasks {
			get {
				return Singleton<StageManager>.IsInited? Singleton<StageManager>.instance.shouldAlwaysUseMasks : false;
			}
		}
	}
}
