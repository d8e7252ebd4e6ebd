/*
 * Pushes actors while they are in the zone: Enter adds externalForce registered under this zone
 * and Exit clears it, each checking Contains before the base call changes membership.
 */
using UnityEngine;
 
namespace Briralio
{
	public class Zone_Force : Zone
	{
		#region Fields

		[Header("Force")]
		[SerializeField]
		private Vector2 externalForce = Vector2.left;

		#endregion

		#region Methods

		public override void Enter(Entity e)
		{
			if (Contains(e)) return;

			base.Enter(e);

			if (e is Actor)
				(e as Actor).AddExternalForce(this, externalForce);
		}

		public override void Exit(Entity e)
		{
			if (!Contains(e)) return;

			base.Exit(e);

			if (e && e is Actor)
				(e as Actor).ClearExternalForce(this);
		}

		protected override void DrawGizmos()
		{
		}
		#endregion
	}
}
