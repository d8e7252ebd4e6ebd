/*
 * Scrolls a raw image's texture by moving its UV rect by scrollSpeed units per second, starting
 * from its initial rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollRawImage : MonoBehaviour
{
	[SerializeField]
	private RawImage image = null;

	private Rect rect;

	[SerializeField]
	private Vector2 scrollSpeed = Vector2.one;

	private void Start()
	{
		rect = image.uvRect;
	}

	private void Update()
	{
		rect.x += scrollSpeed.x * Time.deltaTime;
		rect.y += scrollSpeed.y * Time.deltaTime;

		image.uvRect = rect;
	}
}
