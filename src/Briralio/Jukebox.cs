/*
 * A prop that shows whether a music service is present. When one is registered, its note particles
 * play, the animator's play flag is true and the listed behaviours are enabled; otherwise all of
 * these are stopped or disabled. UpdateStatus runs at start and again on every MusicProvider
 * service change. Hitting the jukebox plays a sound and effect and queues the next music track
 * instead of dealing damage.
 */
using UnityEngine;
using System;

namespace Briralio {
	public class Jukebox : Actor {
		[Header("Jukebox")]
		[SerializeField]
		private ParticleSystem notesParticle;
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private Behaviour[] jukeboxBehaviours;

		const string ANIMATOR_PLAY_BOOL = "Play Bool";

		#region Monobehaviors
		protected override void StartSetup() {
			base.StartSetup();

			EnterStage(EnterStageType.Appear);
			UpdateStatus();
		}
		#endregion Monobehaviors
		protected override void SubscribeLifetimeEvents(bool shouldSubscribe) {
			base.SubscribeLifetimeEvents(shouldSubscribe);

			if (shouldSubscribe) {
				// The subscription follows the lifetime-event toggle, so the handler is removed
				// when shouldSubscribe is false.
				ServiceLocator<MusicProvider>.OnServiceChanged += Handle_OnServiceChanged;
			} else {
				ServiceLocator<MusicProvider>.OnServiceChanged -= Handle_OnServiceChanged;
			}
		}

		#region Combat
		public override void Hit(DamageInfo damageInfo) {
			HitEffect();
			PlaySound();
			SwapMusicTrack();
		}

		private void PlaySound() {
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.StatusRecover, Position);
			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.StatusRecover, Position);
		}

		private void SwapMusicTrack() {
			ServiceLocator<MusicProvider>.GetService().EnqueueNextTrack();
		}
		#endregion Combat
		#region Part updaters
		private void Handle_OnServiceChanged(object sender, EventArgs e) =>
			UpdateStatus();

		private void UpdateStatus() {
			// A null or default MusicProvider service counts as no music.
			var isActive = !ServiceLocator<MusicProvider>.IsNullOrDefaultService();

			if (!isActive) {
				notesParticle.Stop();
				animator.SetBool(ANIMATOR_PLAY_BOOL, false);
			} else {
				notesParticle.Play();
				animator.SetBool(ANIMATOR_PLAY_BOOL, true);
			}

			for (int i = 0; i < jukeboxBehaviours.Length; i++) {
				jukeboxBehaviours[i].enabled = isActive;
			}
		}
		#endregion Part updaters
		public override bool IsCapableOfBeingThrown() =>
			false;

		public override bool IsVulnerableToSpecials() =>
			false;
	}
}
