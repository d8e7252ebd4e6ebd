/*
 * Plays a group of particle systems, including their children, whenever an IdEvent carries this
 * component's id. Listeners are added in Awake and removed only in OnDestroy, so the component's
 * disabled state, set in Awake and on stage completion, does not stop it from reacting.
 */
using UnityEngine;
using Briralio;

namespace Briralio {
	public class BattleTriggerParticleSystem : MonoBehaviour {
		[Space]
		[SerializeField] private string id;

		[Space]
		[SerializeField] private ParticleSystem[] particleSystems;

		private void Awake() {
			EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
			EventManager.AddGlobalListener<IdEvent>(HandleOnIdEvent);

			enabled = false;
		}
		private void OnDestroy() {
			EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
			EventManager.RemoveGlobalListener<IdEvent>(HandleOnIdEvent);
		}
		private void OnDisable() {
			
		}
		private void Execute() {
			CancelInvoke();
			for(int i = 0; i < particleSystems.Length; i++) {
				particleSystems[i].Play(true);
			}
		}
		private void Stop() {
			for(int i = 0; i < particleSystems.Length; i++) {
				particleSystems[i].Stop(true);
			}
		}

		private void HandleOnStageComplete(GameEvent e) {
			enabled = false;
		}
		private void HandleOnIdEvent(IdEvent e) {
			if(e.ID.Equals(id)) {
				Execute();
			}
		}
		/// <summary>
		/// The id is trimmed of spaces and upper-cased in the editor, and HandleOnIdEvent compares
		/// with case-sensitive string equality, so event ids must arrive in that same upper-case
		/// form to match.
		/// </summary>
		private void OnValidate() {
			id = id.Trim(' ');
			id = id.ToUpper();
		}
	}
}
