using UnityEngine;
using Briralio.AI;

namespace Briralio {
	/// <summary>
	/// A prop that an actor kicks into a Lunge, after which its damage filters decide what it
	/// strikes. Kick records the kicker as attacker, last kicker and m_Kicker, then turns the
	/// sprite to match the kicker's forward direction. It counts as alive while its game object is
	/// active in the hierarchy.
	/// </summary>
	public class Kickable : Actor {
		[Space]
		[SerializeField]
		private SoundType hitSoundType;
		[SerializeField]
		private SoundType koSoundType;

		/// <summary>
		/// When this is true, both damage filters ignore every entity.
		/// </summary>
		public bool IsDone { get; private set; }
		public Actor m_Kicker { get; private set; }

		private Actor lastKicker;

		protected override void StartSetup() {
			base.StartSetup();

			EnterStage(EnterStageType.Appear);
		}

		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.Lunge, new State_Hurl(this));
			FSM.AddState(ActionType.Attacking, new State_Attack(this));
			FSM.AddState(ActionType.Idle, new State_Idle());
			FSM.AddState(ActionType.KnockedDown, new State_KnockedDown(this));
		}

		/// <summary>
		/// Damages a live Prop other than this object and the last kicker when the target is in
		/// front. A Heftable or Kickable target must be lunging, and an Actor target must be
		/// neither sliding nor invulnerable.
		/// </summary>
		internal override bool ShouldDamageIgnore(Entity e, Entity.AttackDirection attackDir) =>
			!(!IsDone && e && e.IsAlive && e != this && e != lastKicker && (e is Prop && IsFacing(e.GraphicPosition) && (e as Heftable == null || (e as Heftable).IsInState(ActionType.Lunge)) && (e as Kickable == null || (e as Kickable).IsInState(ActionType.Lunge)) && !(e is Actor && ((e as Actor).IsInState(ActionType.Slide) || !(e as Actor).IsInVulnerableState(e)))));

		/// <summary>
		/// Uses the same test as ShouldDamageIgnore but also skips Pickups.
		/// </summary>
		protected override bool ShouldBypassScan(Entity e, Entity.AttackDirection attackDir) =>
			!(!IsDone && e && e.IsAlive && e != this && e != lastKicker && !(e is Pickup) && (e is Prop && IsFacing(e.GraphicPosition) && (e as Heftable == null || (e as Heftable).IsInState(ActionType.Lunge)) && (e as Kickable == null || (e as Kickable).IsInState(ActionType.Lunge)) && !(e is Actor && ((e as Actor).IsInState(ActionType.Slide) || !(e as Actor).IsInVulnerableState(e)))));

		public void Kick(Actor kicker) {
			damageInfo.attacker = kicker;
			lastKicker = kicker;
			m_Kicker = kicker;

			UpdateSpriteFlip(kicker.ForwardDirMultiplier);

			Lunge();
		}

		protected override void PlayHitSound(SoundType type, bool isKnockdown = false) =>
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(hitSoundType, Position);

		internal override void PlayKnockOutSound() =>
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(koSoundType, Position);

		public override bool IsAlive => gameObject.activeInHierarchy;
	}
}
