/*
 * A prop that an actor can lift and later hurl. While held, it copies the hefter's position,
 * facing, and jump, ledge, mount and hover offsets every update. SetHefter only accepts an actor
 * whose m_Heftable already points at this object, and it adds a Heft offset. ClearHefter turns the
 * current height into a jump offset so the prop drops from where it was held. Hurl records the
 * thrower as attacker and lastHurler and enters Lunge.
 */
using UnityEngine;
using Briralio.AI;

namespace Briralio {
	public class Heftable : Actor {
		[Space]
		[SerializeField]
		private float hefterOffsetY = 1;

		[Space]
		[SerializeField]
		private SoundType hitSoundType;
		[SerializeField]
		private SoundType koSoundType;

		public Actor m_Hefter { get; private set; }

		private Actor lastHurler;

		protected override void StartSetup() {
			base.StartSetup();

			EnterStage(EnterStageType.Appear);
		}

		protected override void SetupUniqueFSMStates() {
			FSM.AddState(ActionType.Lunge, new State_Hurl(this, 0.25f));
			FSM.AddState(ActionType.Attacking, new State_Attack(this));
			FSM.AddState(ActionType.Idle, new State_Idle());
			FSM.AddState(ActionType.KnockedDown, new State_KnockedDown(this));
		}

		public override void m_Update(float deltaTime) {
			base.m_Update(deltaTime);

			if (!m_Hefter)
				return;

			// Position follows the hefter in x and y but keeps this object's own z.
			transform.position = new Vector3(m_Hefter.Position.x, m_Hefter.Position.y, transform.position.z);
			UpdateSpriteFlip(m_Hefter.ForwardDirMultiplier);

			CopyOffset(OffsetType.Jump, m_Hefter);
			CopyOffset(OffsetType.Ledge, m_Hefter);
			CopyOffset(OffsetType.Mount, m_Hefter);
			CopyOffset(OffsetType.Hover, m_Hefter);

			// The avatar updates after the offsets are copied, so it draws with this frame's
			// values.
			m_Avatar.m_Update(deltaTime);
		}

		/// <summary>
		/// A target is damaged only if it is a live Prop other than this object, the hefter and the
		/// last hurler, and it lies in front. A Heftable or Kickable target must itself be lunging,
		/// and an Actor target must be neither sliding nor invulnerable. ShouldBypassScan applies
		/// the same test and also excludes Pickups.
		/// </summary>
		internal override bool ShouldDamageIgnore(Entity e, Entity.AttackDirection attackDir) =>
			!(e && e.IsAlive && e != this && e != m_Hefter && e != lastHurler && (e is Prop && IsFacing(e.GraphicPosition) && (e as Heftable == null || (e as Heftable).IsInState(ActionType.Lunge)) && (e as Kickable == null || (e as Kickable).IsInState(ActionType.Lunge)) && !(e is Actor && ((e as Actor).IsInState(ActionType.Slide) || !(e as Actor).IsInVulnerableState(e)))));

		protected override bool ShouldBypassScan(Entity e, Entity.AttackDirection attackDir) =>
			!(e && e.IsAlive && e != this && e != m_Hefter && e != lastHurler && !(e is Pickup) && (e is Prop && IsFacing(e.GraphicPosition) && (e as Heftable == null || (e as Heftable).IsInState(ActionType.Lunge)) && (e as Kickable == null || (e as Kickable).IsInState(ActionType.Lunge)) && !(e is Actor && ((e as Actor).IsInState(ActionType.Slide) || !(e as Actor).IsInVulnerableState(e)))));

		public void Hurl(Actor hurler) {
			damageInfo.attacker = hurler;
			lastHurler = hurler;
			Lunge();
		}

		public void SetHefter(Actor a) {
			// Refuses when the prop is already held or when the actor does not reference this
			// object as its heftable.
			if (m_Hefter || a.m_Heftable != this)
				return;

			m_Hefter = a;
			AddOffset(OffsetType.Heft, HefterOffsetY);
		}

		public void ClearHefter() {
			if (!m_Hefter)
				return;

			// The Y offset is read before the heft, mount and hover offsets are cleared, so the
			// new jump offset keeps that height.
			var jumpOffset = GetYOffset();
			ClearOffset(OffsetType.Heft);
			ClearOffset(OffsetType.Mount);
			ClearOffset(OffsetType.Hover);
			AddOffset(OffsetType.Jump, jumpOffset);
			m_Hefter.SetMount(null);
			m_Hefter = null;
		}

		/// <summary>
		/// The passed sound type is ignored, and the configured hitSoundType always plays.
		/// </summary>
		protected override void PlayHitSound(SoundType type, bool isKnockdown = false) =>
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(hitSoundType, Position);

		internal override void PlayKnockOutSound() =>
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(koSoundType, Position);

		public override bool IsAlive => gameObject.activeInHierarchy;

		public float HefterOffsetY => hefterOffsetY;
	}
}
