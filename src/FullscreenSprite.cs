/*
 * Scales a sprite to cover the main camera's orthographic view once in Start and keeps the
 * renderer hidden from Awake on. Subclasses hook events through SubscribeLifetimeEvents, which is
 * called with true in Awake and false in OnDestroy.
 */
using UnityEngine;

public class FullscreenSprite : MonoBehaviour {
	[SerializeField] protected SpriteRenderer spriteRenderer;

	protected static readonly Color blackColor = new Color(0F, 0F, 0F, 0.5F);
	protected static readonly Color whiteColor = new Color(1F, 1F, 1F, 0.5F);

	void Awake () {
		spriteRenderer.enabled = false;
		SubscribeLifetimeEvents(true);
	}
	void OnDestroy() {
		SubscribeLifetimeEvents(false);
	}
	protected virtual void SubscribeLifetimeEvents (bool shouldsubscribe) {
		
	}

	void Start () {
		ResizeSpriteToScreen();
	}
	private void ResizeSpriteToScreen () {
		if(spriteRenderer == null) {
			return;
		}
		transform.localScale = Vector3.one;

		// Without a sprite, a 1 by 1 unit size is assumed, so the scale equals the view size.
		float width, height;
		if(spriteRenderer.sprite) {
			width = spriteRenderer.sprite.bounds.size.x;
			height = spriteRenderer.sprite.bounds.size.y;
		} else {
			width = 1F;
			height = 1F;
		}

		var worldScreenHeight = Camera.main.orthographicSize * 2F;
		// For example, with orthographic size 5 on a 1920 by 1080 screen, the view is 10 high and
		// about 17.78 wide, so a 2 by 2 sprite is scaled to about 8.89 by 5.
		var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
		transform.localScale = new Vector3(worldScreenWidth / width, worldScreenHeight / height, 1F);
	}
}
