/*
 * Tracks the colliders inside a 2D trigger and fires OnEnter when the first one arrives and OnExit
 * when the last one leaves. Each frame it fades the listed sprites out while the trigger is
 * occupied and back in while it is empty.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class FadeOutTrigger : MonoBehaviour {
	[SerializeField] private UnityEvent OnEnter;
	[SerializeField] private UnityEvent OnExit;
	[SerializeField] private SpriteRenderer[] spriteRenderers;

	private bool hasEntered;
	private bool lastEnteredState;
	private Color c = Color.black;

	/// <summary>
	/// A set, so a repeated enter from the same collider does not inflate the count that decides
	/// the entered state.
	/// </summary>
	private HashSet<Collider2D> entries = new HashSet<Collider2D>();

	private void OnTriggerEnter2D(Collider2D other) {
		entries.Add(other);

		UpdateEnteredState();
	}
	private void OnTriggerExit2D(Collider2D other) {
		entries.Remove(other);

		UpdateEnteredState();
	}
	private void UpdateEnteredState() {
		hasEntered = entries.Count >= 1;
		if(lastEnteredState != hasEntered) {
			lastEnteredState = hasEntered;
			if(lastEnteredState) {
				OnEnter.Invoke();
			} else {
				OnExit.Invoke();
			}
		}
	}
	private void Update() {
		float deltaTime = Time.deltaTime;
		// Only alpha is non-zero in c, so adding it leaves the sprites' rgb as is and shifts alpha
		// by one unit per second.
		c.a = hasEntered? -deltaTime : deltaTime;
		
		for(int i = 0; i < spriteRenderers.Length; i++) {
			// Sprites already at the target end are skipped: alpha stops moving once it reaches 0
			// while occupied or 1 while empty.
			if((hasEntered && spriteRenderers[i].color.a <= 0F) || (!hasEntered && spriteRenderers[i].color.a >= 1F)) {
				continue;
			}
			spriteRenderers[i].color += c;
		}
	}
}
