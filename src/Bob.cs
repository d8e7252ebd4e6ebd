/*
 * Bobs this object up and down around its starting height and pulses the alpha of the listed
 * sprites, both driven by Time.time. Start records the base position and LateUpdate rewrites only
 * y, so x and z can still be moved by other code. The component disables itself while unseen,
 * which pauses both effects.
 */
using UnityEngine;

public class Bob : MonoBehaviour {
	[SerializeField] private SpriteRenderer[] alphaFaders;

	private Transform bobber;
	private Vector3 startPos;
	private Vector3 targetPos;

	[SerializeField] private float speed = 0.5F;
	[SerializeField] private float magnitude = 1F;
	
	private void Start() {
		if(!bobber) {
			bobber = transform;
		}
		startPos = bobber.position;
		targetPos = startPos;
	}
	private void LateUpdate() {
		float cos = Mathf.Cos(Time.time);
		float sin = Mathf.Sin(Time.time);
		// Equals magnitude times speed times half of sin(2t): with the defaults 1 and 0.5, y
		// swings 0.25 above and below the start, one full cycle every pi seconds.
		targetPos.y = startPos.y - (magnitude * cos * (sin * speed));

		for (int i = 0; i < alphaFaders.Length; i++) {
			// Alpha follows sin(t) but is held at 0.25 or more, so for the half of each cycle
			// where sin is negative the sprites stay at that floor.
			alphaFaders[i].color = new Color(alphaFaders[i].color.r, alphaFaders[i].color.g, alphaFaders[i].color.b, Mathf.Max(0.25F, sin));
		}

		transform.position = new Vector3(transform.position.x, targetPos.y, transform.position.z);
	}
	private void OnBecameVisible() {
		enabled = true;
	}
	private void OnBecameInvisible() {
		enabled = false;
	}
}
