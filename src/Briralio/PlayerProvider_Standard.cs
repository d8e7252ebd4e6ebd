using CUDLR;
using UnityEngine;
using InControl;

namespace Briralio {
    /// <summary>
    /// <para> Use this to retrieve and set information related to players. </para>
    /// <para> This includes: lives, health, red towns, ability points, kills, deaths, inputs. </para>
    /// <para> To add or remove a new player, use AddPlayer() or RemovePlayer(). </para>
    /// <para> Use Players[i].id for id requests. </para>
    /// </summary>
    public class PlayerProvider_Standard : PlayerProvider {
        /// <summary>
        /// No platform-specific behavior; this variant behaves exactly like the base class.
        /// </summary>
        public PlayerProvider_Standard() : base() {

        }

        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        public override void Cleanup() {
            base.Cleanup();
        }
    }
}
