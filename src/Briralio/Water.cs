/*
 * A cliff over water: entering turns on the entity's avatar masks, exiting turns them off unless
 * the stage keeps masks on, and a fatal fall plays a splash sound and particles.
 */
using UnityEngine;

namespace Briralio
{
	public sealed class Water : Cliff
	{
		[Space]
		[SerializeField]
		private float surfaceFXOffset;

		[Space]
		[SerializeField]
		private int particleDensity = 10;

		#region Methods
		public override void Enter(Entity e)
		{
			base.Enter(e);

			e.m_Avatar.SetMasksEnabled(true);
		}

		public override void Exit(Entity e)
		{
			base.Exit(e);

			if (!StageManager.ShouldAlwaysUseMasks)
				e.m_Avatar.SetMasksEnabled(false);
		}

		protected override void BrokeSurface(Entity e)
		{
			base.BrokeSurface(e);

			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.WaterSplash, e.Position, 1f, 1f);
			// Particles spawn surfaceFXOffset units above the entity.
			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.WaterSplash, e.Position + (Vector2.up * surfaceFXOffset), particleDensity);
		}

		#endregion
	}
}
