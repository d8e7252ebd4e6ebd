/*
 * Counts an actor's special moves in the lifetime records. While enabled, it listens to the
 * assigned actor's OnSpecial event and adds one SPECIALS_USED tally through the RecordsProvider
 * from the service locator.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Briralio {
    public class ActorRecordsTallier : MonoBehaviour {
        [SerializeField]
        private Actor actor;

        //
        // Unity Methods
        //

        private void OnEnable() {
            // Subscribing here and unsubscribing in OnDisable means a disabled component stops
            // counting. The actor field must be set in the inspector.
            actor.OnSpecial += Actor_OnSpecial;
        }

        private void OnDisable() {
            actor.OnSpecial -= Actor_OnSpecial;
        }

        //
        // Actor Event Methods
        //

        private void Actor_OnKO(object sender, System.EventArgs e) {
            GetRecordsService().TallyRecord(RecordType.DEATHS);
        }

        private void Actor_OnSpecial(object sender, System.EventArgs e) {
            GetRecordsService().TallyRecord(RecordType.SPECIALS_USED);
        }

        private RecordsProvider GetRecordsService() {
            return ServiceLocator<RecordsProvider>.GetService();
        }
    }
}
