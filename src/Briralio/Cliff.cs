/*
 * Turns a ledge into a fall hazard: an actor still inside once it can no longer exit dies, then
 * BrokeSurface fires.
 */
using System.Collections;
using UnityEngine;

namespace Briralio
{
	public class Cliff : Ledge
	{
		#region Methods

		public override void Enter(Entity e)
		{
			if (Contains(e))
				return;

			base.Enter(e);

			if (e.IsShadowEnemy())
				return;

			StopCoroutine(CliffHanger(e));
			StartCoroutine(CliffHanger(e));
		}

		private IEnumerator CliffHanger(Entity e)
		{
			// Polls each fixed step; stops once the entity leaves or CanExit fails, e.g. its top
			// drops below ground.
			while (Contains(e) && CanExit(e))
				yield return YieldUtility.FixedUpdate;

			if (Contains(e) && !CanExit(e))
			{
				(e as Actor).CliffDeath(this);
				BrokeSurface(e);
			}
		}

		protected virtual void BrokeSurface(Entity e)
		{
		}
		#endregion
	}
}
