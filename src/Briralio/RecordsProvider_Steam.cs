/*
 * Steam variant of the records service; Save defers to the base, which writes both data sets.
 */
using Steamworks;

namespace Briralio {
    public class RecordsProvider_Steam : RecordsProvider {

        //
        // Methods
        //
        public RecordsProvider_Steam() : base() {

        }

        public override void Save() {
            base.Save();
        }

        private void UpdateSteamStats() {

        }
    }
}
