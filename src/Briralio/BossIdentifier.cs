/*
 * Announces a boss to the rest of the game by queuing global appear and disappear events for its
 * actor, each with a one-second delay.
 */
using UnityEngine;

namespace Briralio
{
	public class BossIdentifier : MonoBehaviour
	{
		[SerializeField]
		private Actor actor;
		
		private const float DELAY = 1f;

		#region Unity Methods

		void OnValidate()
		{
			if ( !actor )
				actor = GetComponent<Actor>();
		}

		void Awake()
		{
		}
        private System.Collections.IEnumerator Start()
		{
			// Waits a frame at a time until a local player has joined, so the appear event is
			// never queued before then.
			while ( PlayerManager.LocalPlayerCount <= 0 )
				yield return null;
			
			EventManager.QueueGlobalEvent( new BossAppearEvent( this, actor, true, DELAY ) );
		}
		
		private void OnDisable()
		{
			EventManager.QueueGlobalEvent( new BossAppearEvent( this, actor, false, DELAY ) );
		}
		#endregion
	}
}
