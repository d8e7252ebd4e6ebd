using UnityEngine;

namespace Briralio {
	/// <summary>
	/// An actor that another actor rides. While ridden, it copies the rider's x and y each update,
	/// keeping its own z, and faces the rider's direction.
	/// </summary>
	public class Mount : Actor {
		public Actor m_Rider { get; private set; }

		[Space]
		[SerializeField]
		private float riderOffsetY = 1;

		protected override void StartSetup() {
			base.StartSetup();

			EnterStage(EnterStageType.Appear);
		}

		public override void m_Update(float deltaTime) {
			base.m_Update(deltaTime);

			if (!m_Rider)
				return;

			transform.position = new Vector3(m_Rider.Position.x, m_Rider.Position.y, transform.position.z);
			UpdateSpriteFlip(m_Rider.ForwardDirMultiplier);
		}

		public void SetRider(Actor a) {
			// Refuses if already ridden or if the actor already has a mount. Otherwise it links
			// both sides through SetMount.
			if (m_Rider || a.m_Mount)
				return;

			m_Rider = a;
			a.SetMount(this);
		}

		public void ClearRider() {
			if (!m_Rider)
				return;

			m_Rider.SetMount(null);
			m_Rider = null;
		}

		public override bool IsCapableOfBeingThrown() =>
			false;

		public float RiderOffsetY => riderOffsetY;
	}
}
