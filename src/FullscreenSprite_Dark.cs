/*
 * Shows the fullscreen sprite as a half-transparent black overlay when a special begins and hides
 * it when the special ends.
 */
using UnityEngine;
using Briralio;

using GameEvent = Briralio.GameEvent;

public class FullscreenSprite_Dark : FullscreenSprite {
	protected override void SubscribeLifetimeEvents(bool shouldsubscribe) {
		if(shouldsubscribe) {
			EventManager.AddGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
			EventManager.AddGlobalListener<SpecialEndEvent>(HandleOnSpecialEnd);
		} else {
			EventManager.RemoveGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
			EventManager.RemoveGlobalListener<SpecialEndEvent>(HandleOnSpecialEnd);
		}
	}
	private void HandleOnSpecialBegin(GameEvent e) {
		// A begin event is ignored while this component is disabled, but an end event always hides
		// the sprite.
		if(!enabled) {
			return;
		}
		spriteRenderer.color = blackColor;
		spriteRenderer.enabled = true;
	}
	private void HandleOnSpecialEnd(GameEvent e) {
		spriteRenderer.enabled = false;
	}
}
