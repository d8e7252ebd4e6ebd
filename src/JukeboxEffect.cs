/*
 * Cycles a sprite's hue by writing a ping-ponging value into the x component of the _HSVAAdjust
 * shader vector every frame. Awake gives the renderer its own material copy, so other sprites
 * sharing the material are not changed.
 */
using UnityEngine;

public class JukeboxEffect : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private float hueShiftSpeed = 1f;

    private Material instanceMat;
    private Vector4 propVector;

    private const string PROPERTY_NAME = "_HSVAAdjust";

    private void Awake()
    {
        instanceMat = Instantiate(spriteRenderer.material);
        spriteRenderer.material = instanceMat;
    }

    private void Update()
    {
        // At a speed of 1, the hue rises from 0 to 1 over one second and falls back to 0 over the
        // next.
        float hue = Mathf.PingPong(Time.time * hueShiftSpeed, 1f);
        propVector.x = hue;
        instanceMat.SetVector(PROPERTY_NAME, propVector);
    }
}
