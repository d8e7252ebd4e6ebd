using CUDLR;
using System.Collections;
using UnityEngine;

namespace Briralio {
    /// <summary>
    /// Disclaimer: This script is Nintendo Switch exclusive. Backup is PlayerProvider_Standard.cs
    /// PLease refer to Briralio.PlayerProvider.cs for doxy-comments.
    /// </summary>
    public class PlayerProvider_Switch : PlayerProvider {
        private bool willShowControllerApplet;

        public PlayerProvider_Switch() : base() {
            
        }

        /// <summary>
        /// Replaces the base connect and disconnect sounds with the controller applet flow.
        /// </summary>
        protected override void OnDeviceAttached(InControl.InputDevice inputDevice) {
            ShowControllerApplet();
        }

        protected override void OnDeviceDetached(InControl.InputDevice inputDevice) {
            ShowControllerApplet();
        }

        public override void ClearInputs() {
            base.ClearInputs();
            ShowControllerApplet();
        }

        /// <summary>
        /// While one request is pending, further calls are ignored.
        /// </summary>
        private void ShowControllerApplet() {
            if (willShowControllerApplet) {
                return; // return if we're already waiting on one
            }

            willShowControllerApplet = true;
            Singleton<GameManager>.instance.StartCoroutine(ShowControllerAppletSoon());
        }

        /// <summary>
        /// Waits in real time because game time is mostly paused while this runs. Clearing the flag
        /// at the end lets the next request through.
        /// </summary>
        IEnumerator ShowControllerAppletSoon() {
            // Wait a small amount of time for the input device to actually be removed or added
            // NOTE: We can't use WaitForEndOfFrame as we mostly pause the game while this is taking place...
            yield return new WaitForSecondsRealtime(0.1f);
            yield return new WaitForSecondsRealtime(0.1f);

            willShowControllerApplet = false;
            yield return null;
        }
    }
}
