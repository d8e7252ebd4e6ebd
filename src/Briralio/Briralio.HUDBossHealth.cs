/*
 * Shows one health widget per boss on the HUD, driven by global boss-appear events. The first time
 * a boss actor appears, a widget is cloned from the prefab under this transform and bound to that
 * actor. Later events for the same actor only switch its existing widget on or off. The shared
 * misc graphics are shown whenever at least one widget exists, and are hidden on start and
 * teardown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    public class HUDBossHealth : MonoBehaviour
    {
        [SerializeField] private HUDHealth bossHealthPrefab;
        [SerializeField] private Graphic[] miscGraphics;

        /// <summary>
        /// Keyed by boss actor. Entries are added here but never removed, so the count only grows
        /// while this object lives.
        /// </summary>
        private Dictionary<Actor, HUDHealth> bossLookup = new Dictionary<Actor, HUDHealth>();

        private void Awake()
        {
            EventManager.AddGlobalListener<BossAppearEvent>(HandleBossAppear);
            UpdateDisplay(false);
        }

        private void OnDestroy()
        {
            UpdateDisplay(false);
            EventManager.RemoveGlobalListener<BossAppearEvent>(HandleBossAppear);
        }

        private void UpdateDisplay(bool isVisible)
        {
            foreach (KeyValuePair<Actor, HUDHealth> pair in bossLookup)
            {
                if (!isVisible)
                {
                    // Only the hide case touches the widgets; a visible call leaves each widget's
                    // enabled state as it was.
                    pair.Value.enabled = false;
                }
            }

            for (int i = 0; i < miscGraphics.Length; i++)
            {
                miscGraphics[i].enabled = isVisible;
            }
        }

        private void HandleBossAppear(BossAppearEvent e)
        {
            // A null or destroyed boss skips straight to the display refresh.
            if (e.Boss)
            {
                HUDHealth bossHealth;
                if (bossLookup.TryGetValue(e.Boss, out bossHealth))
                {
                    bossHealth.enabled = e.ShouldAppear;
                    // A known boss returns early, so the misc graphics are not refreshed for a
                    // plain toggle.
                    return;
                }
                else
                {
                    if (e.ShouldAppear)
                    {
                        HUDHealth newBoss = Instantiate(bossHealthPrefab, transform, false);
                        newBoss.SetTargetActor(e.Boss);
                        newBoss.enabled = true;
                        bossLookup.Add(e.Boss, newBoss);
                    }
                }
            }

            UpdateDisplay(bossLookup.Count > 0);
        }
    }
}
