/*
 * Sets an animator bool when a camera shake event comes from within a horizontal range of this
 * object. It then disables itself, and because the listener is removed in OnDisable, it reacts
 * only to the first nearby shake until it is enabled again.
 */
using UnityEngine;
using Briralio;

namespace Briralio {
	public class AnimatorCameraShake : MonoBehaviour {
		[Space]
		[SerializeField] private Animator animator;
		[SerializeField] private string boolName;
		[SerializeField] private float maxReactDistance = 4F;
		[SerializeField] private bool targetBoolValue = true;

		private void OnEnable() {
			EventManager.AddGlobalListener<CameraShakeEvent>(HandleEventDelegate);
		}
		private void OnDisable() {
			EventManager.RemoveGlobalListener<CameraShakeEvent>(HandleEventDelegate);
		}
		private void HandleEventDelegate(CameraShakeEvent e) {
			// Only the x distance counts: with the default 4, an object at x 5.5 ignores a shake
			// at x 10, since the gap is 4.5.
			if(Mathf.Abs(e.Source.x - transform.position.x) > maxReactDistance) {
				return;
			}
			Vector2 delta = (Position - e.Source).normalized;
			animator.SetBool(boolName, targetBoolValue);
			enabled = false;
		}
		private Vector2 Position {
			get {
				return new Vector2(transform.position.x, transform.position.y);
			}
		}
	}
}
