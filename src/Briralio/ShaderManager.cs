/*
 * Drives global shader values: the HSVA adjustments for the player and enemy sides, the greenery
 * wind skew, and a tint that eases toward the colour of the most recent ambient affector. Setup
 * and destruction both reset the globals to neutral values. While a special runs, a coroutine
 * animates both HSVA values every frame until the special ends. Skew and tint advance only when
 * the static m_Update is called, and the tint only once the singleton exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Briralio {
	public class ShaderManager : Singleton<ShaderManager> {
		private const float GREENERY_SKEW_MAGNITUDE = 0.5f;

		public const string HSVA_PLAYER_ADJUST = "_PlayerHSVAAdjust";
		public const string HSVA_ENEMY_ADJUST = "_EnemyHSVAAdjust";
		public const string GREENERY_SKEW = "_GreeneryWindSkew";
		public const string SPECIAL_TINT = "_SpecialTint";

		/// <summary>
		/// Senders are kept newest first, alongside the colour lookup. A sender that is already
		/// present is ignored, so its first colour stays until its end event arrives.
		/// </summary>
		private List<object> affectorKeys = new List<object>();
		private Dictionary<object, Color> affectorLookup = new Dictionary<object, Color>();

		private Color specialTint = Color.white;

		protected override void AwakeSetup() {
			SetInitialGlobalShaderValues();
			SubscribeLifetimeEvents(true);
		}
		protected override void Destroy() {
			SetInitialGlobalShaderValues();
			SubscribeLifetimeEvents(false);
		}
		private void SubscribeLifetimeEvents(bool shouldSubscribe) {
			if(shouldSubscribe) {
				EventManager.AddGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
				EventManager.AddGlobalListener<SpecialEndEvent>(HandleOnSpecialEnd);
				EventManager.AddGlobalListener<AmbientAffectorBeginEvent>(HandleOnAmbientAffectorBegin);
				EventManager.AddGlobalListener<AmbientAffectorEndEvent>(HandleOnAmbientAffectorEnd);
			} else {
				EventManager.RemoveGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
				EventManager.RemoveGlobalListener<SpecialEndEvent>(HandleOnSpecialEnd);
				EventManager.RemoveGlobalListener<AmbientAffectorBeginEvent>(HandleOnAmbientAffectorBegin);
				EventManager.RemoveGlobalListener<AmbientAffectorEndEvent>(HandleOnAmbientAffectorEnd);
			}
		}
		private void SetInitialGlobalShaderValues() {
			Shader.SetGlobalVector(HSVA_ENEMY_ADJUST, Vector4.one);
			Shader.SetGlobalVector(HSVA_PLAYER_ADJUST, Vector4.one);
			Shader.SetGlobalVector(SPECIAL_TINT, Vector4.one);
			Shader.SetGlobalFloat(GREENERY_SKEW, 0F);
		}
		private void HandleOnAmbientAffectorBegin(AmbientAffectorBeginEvent e) {
			if(affectorKeys.Contains(e.Sender)) {
				return;
			}
			// Inserting at index 0 makes the newest affector the tint target; when it ends, the
			// previous affector becomes the target again.
			affectorKeys.Insert(0, e.Sender);
			affectorLookup.Add(e.Sender, e.m_Color);
		}
		private void HandleOnAmbientAffectorEnd(AmbientAffectorEndEvent e) {
			affectorKeys.Remove(e.Sender);
			affectorLookup.Remove(e.Sender);
		}
		private void HandleOnSpecialBegin(SpecialBeginEvent e) {
			// Stopping first keeps at most one special animation running, so a new begin event
			// replaces the previous target.
			StopAllCoroutines();
			StartCoroutine(SpecialRoutine(e.Target));
		}
		private void HandleOnSpecialEnd(SpecialEndEvent e) {
			StopAllCoroutines();
			SetInitialGlobalShaderValues();
		}
		private IEnumerator SpecialRoutine(Actor a) {
			bool isPlayer = a.IsPlayer;
			Color c = Color.black;
			while(true) {
				// The target side's HSVA scale rises from 1 to 1.5 and back every second of
				// unscaled time. The other side gets a colour whose red swings between 0 and 2 and
				// whose alpha swings between 0.5 and 1.
				Shader.SetGlobalVector(isPlayer? HSVA_PLAYER_ADJUST : HSVA_ENEMY_ADJUST, (1F + Mathf.PingPong(Time.unscaledTime, 0.5F)) * Color.white);
				c.r = Mathf.PingPong(3F * Time.unscaledTime, 2F);
				c.a = 0.5F + Mathf.PingPong(5F * Time.unscaledTime, 0.5F);
				Shader.SetGlobalVector(isPlayer? HSVA_ENEMY_ADJUST : HSVA_PLAYER_ADJUST, c);

				yield return null;
			}
		}
		public static void m_Update() {
			// The skew is 0.5 times sin(0.5t), so it ranges from -0.5 to 0.5 with a period of
			// about 12.6 seconds.
			Shader.SetGlobalFloat(GREENERY_SKEW, GREENERY_SKEW_MAGNITUDE * SignOfTime(GREENERY_SKEW_MAGNITUDE));

			if(Singleton<ShaderManager>.IsInited){
				Singleton<ShaderManager>.instance.UpdateSpecialTint(Time.unscaledDeltaTime);
			}
		}
		private void UpdateSpecialTint(float deltaTime) {
			// Each call moves the tint 2 times deltaTime of the remaining gap, about 3.3% per
			// frame at 60 fps. Unscaled time keeps the tint easing even while the game is paused.
			specialTint = Color.Lerp(specialTint, GetTargetAmbientLight(), 2F * deltaTime);
			Shader.SetGlobalVector(SPECIAL_TINT, specialTint);
		}
		private static float SignOfTime(float speedMultiplier = 1F) {
			return Mathf.Clamp(Mathf.Sin(Time.time * speedMultiplier), -1F, 1F);
		}
		private Color GetTargetAmbientLight() {
			if(affectorLookup.Count == 0) {
				return Color.white;
			}
			// The key list and the lookup are filled and emptied together, so a non-zero count
			// means index 0 exists.
			return affectorLookup[affectorKeys[0]];
		}
	}
}
