/*
 * Flashes a fullscreen sprite like lightning, then plays thunder. While subscribed, an IdEvent
 * matching the configured id restarts the flash routine. The routine waits one frame and toggles
 * the renderer ten times, shown for one frame and hidden for 0.05 seconds each time. It then hides
 * the renderer, waits a random 0 to 2 seconds and queues the thunder sound. The base class decides
 * when SubscribeLifetimeEvents is called.
 */
using UnityEngine;
using System.Collections;
using static Briralio.EventManager;
using Briralio;

public class FullscreenSprite_Light : FullscreenSprite
{
    [SerializeField]
    private string id;

    private const int LIGHTNING_FLASHES = 10;

    private const float MIN_THUNDER_SOUND_DELAY = 0f;
    private const float MAX_THUNDER_SOUND_DELAY = 2f;
    private const float LIGHTNING_FLASH_DURATION = 0.05f;

    protected override void SubscribeLifetimeEvents(bool shouldSubscribe)
    {
        if (shouldSubscribe)
        {
            AddGlobalListener<IdEvent>(HandleOnSpecialBegin);
        }
        else
        {
            RemoveGlobalListener<IdEvent>(HandleOnSpecialBegin);
        }
    }

    private void HandleOnSpecialBegin(IdEvent e)
    {
        // This is an exact, case-sensitive comparison, which is why OnValidate uppercases the id.
        if (e.ID != id)
        {
            return;
        }

        // Stopping first makes a repeated event restart the sequence instead of running two
        // routines at once.
        StopAllCoroutines();
        StartCoroutine(LightningRoutine());
    }

    private IEnumerator LightningRoutine()
    {
        yield return null;
        // Ten toggles from a hidden start give five one-frame flashes, with four 0.05-second gaps
        // between them and one more after the last.
        for (int i = 0; i < LIGHTNING_FLASHES; i++)
        {
            spriteRenderer.enabled = !spriteRenderer.enabled;
            if (spriteRenderer.enabled)
            {
                yield return null;
            }
            else
            {
                yield return YieldUtility.Get(LIGHTNING_FLASH_DURATION);
            }
        }
        spriteRenderer.enabled = false;
        yield return YieldUtility.Get(Random.Range(MIN_THUNDER_SOUND_DELAY, MAX_THUNDER_SOUND_DELAY));
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Thunder, 1f, 1f);
    }

    private void OnValidate()
    {
        // An unset id is left as it is, so only a typed value is trimmed and uppercased.
        if (id.IsNullOrEmpty())
        {
            return;
        }
        id = id.Trim(' ');
        id = id.ToUpper();
    }
}
