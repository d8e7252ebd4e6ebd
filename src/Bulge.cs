/*
 * Pulses the object's scale between offset and offset plus magnitude times its starting scale, and
 * pauses while unseen.
 */
using UnityEngine;

public class Bulge : MonoBehaviour {
	[SerializeField] private float offset;
	private Vector3 defaultScale;
	private float scalar;

	[SerializeField] private float speed = 0.5F;
	[SerializeField] private float magnitude = 1F;
	
	private void Awake() {
		defaultScale = transform.localScale;
	}
	private void Update() {
		// With the defaults, scalar climbs from 0 to 1 over two seconds and back; an offset of 0
		// lets the object shrink to nothing.
		scalar = Mathf.PingPong(Time.time * speed, magnitude);
		transform.localScale = (scalar + offset) * defaultScale;
	}
	private void OnBecameVisible() {
		enabled = true;
	}
	private void OnBecameInvisible() {
		enabled = false;
	}
}
