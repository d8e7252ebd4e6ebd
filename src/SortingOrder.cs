/*
 * Orders a sprite renderer by world height every frame so that lower objects draw in front,
 * falling back to this object's own renderer when none is assigned.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public class SortingOrder : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
    public int sortingAddition = 0;

	private const float sortingFudge = -1000f;

	// Use this for initialization
	private void Start()
	{
        if (!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
		UpdateSortingOrder(this, EventArgs.Empty);
	}

	private void OnDestroy()
	{
	}
	
	// Update is called once per frame
	private void Update()
    {
        // The fudge of -1000 maps height to order: y 1.5 with addition 0 gives -1500, so a higher
        // object gets a lower order and draws behind.
        spriteRenderer.sortingOrder = Mathf.RoundToInt((transform.position.y + sortingAddition) * sortingFudge);
    }

	private void UpdateSortingOrder(object sender, EventArgs e)
	{
        spriteRenderer.sortingOrder = Mathf.RoundToInt(transform.position.y * sortingFudge);
	}
}
