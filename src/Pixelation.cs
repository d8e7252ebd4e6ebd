/*
 * Renders a second camera into a RenderTexture sized from the screen times scale, capped at
 * maxResolution, then draws that texture over this camera's viewport after it renders. Awake makes
 * a copy of the template texture, and Start rebuilds it at the computed size and copies this
 * camera's depth and viewport to the render camera. The texture is rebuilt again when inspector
 * edits, regaining focus or resuming find a size mismatch, and it is destroyed on quit.
 */
using UnityEngine;

///<summary>
///Forces rendering at lower resolution for pixelated results.
///</summary>
///<remarks>
///Attach this script to the same game object as the actual camera, preferably
///as the last component in the list.
///</remarks>
public class Pixelation : MonoBehaviour
{
    [SerializeField]
    private Camera thisCamera;
    [SerializeField]
    private Camera renderCamera;
    [Space()]
    [SerializeField]
    private RenderTexture renderTexture;
    private RenderTexture renderTextureInstance;
    [Space()]
    [SerializeField]
    private Vector2Int maxResolution = new Vector2Int(1920, 1080);
    [SerializeField]
    private float scale = 1.0f;

    private void Awake()
    {
        // Copy out the field so the original isn't affected
        renderTextureInstance = new RenderTexture(renderTexture);
        renderCamera.targetTexture = renderTextureInstance;
    }

    private void Start()
    {
        // Make sure the right RenderTexture is being rendered, public modification could force a new instance
        UpdateRenderTextureInstance();

        // Gives the render camera this camera's draw order and viewport rectangle.
        renderCamera.depth = thisCamera.depth;
        renderCamera.rect = new Rect(thisCamera.rect.x, thisCamera.rect.y, thisCamera.rect.width, thisCamera.rect.height);
    }

    private void OnValidate()
    {
        // Skipped until Awake has created an instance.
        if (renderTextureInstance && !IsResTheSame())
        {
            UpdateRenderTextureInstance();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus && renderTextureInstance && !IsResTheSame())
        {
            UpdateRenderTextureInstance();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause && renderTextureInstance && !IsResTheSame())
        {
            UpdateRenderTextureInstance();
        }
    }

    private void OnApplicationQuit()
    {
        if (renderTextureInstance)
            Destroy(renderTextureInstance);
    }

    private void UpdateRenderTextureInstance()
    {
        // The previous texture is destroyed before its replacement is created and assigned to the
        // render camera.
        if (renderTextureInstance)
            Destroy(renderTextureInstance);

        int width;
        int height;

        // If either scaled dimension exceeds the cap, both dimensions take the full cap regardless
        // of aspect. For example, 2560x1440 at scale 1 gives 1920x1080, while 1280x720 at scale
        // 0.5 gives 640x360.
        if (Screen.width * scale > maxResolution.x || Screen.height * scale > maxResolution.y)
        {
            width = maxResolution.x;
            height = maxResolution.y;
        }
        else
        {
            width = Mathf.CeilToInt(Screen.width * scale);
            height = Mathf.CeilToInt(Screen.height * scale);
        }
        // Only the template's depth-buffer bits carry over; the other settings use this
        // constructor's defaults.
        renderTextureInstance = new RenderTexture(width, height, renderTexture.depth);
        renderCamera.targetTexture = renderTextureInstance;

        Debug.Log("Rendering with resolution of " + renderTextureInstance.width + " x " + renderTextureInstance.height);
    }

    private void OnPostRender()
    {
        GL.PushMatrix();
        // Sets up a 0..1 space with the bottom at 1 and the top at 0, so the normalized
        // thisCamera.rect works directly as the draw rectangle.
        GL.LoadPixelMatrix(0.0f, 1.0f, 1.0f, 0.0f);
        Graphics.DrawTexture(thisCamera.rect, renderTextureInstance);
        GL.PopMatrix();
    }

    /// <summary>
    /// This repeats the size rule in UpdateRenderTextureInstance, so the two must change together.
    /// If they drift apart, the focus, resume and validate checks rebuild on every call or never.
    /// </summary>
    private bool IsResTheSame()
    {
        int width;
        int height;

        if (Screen.width * scale > maxResolution.x || Screen.height * scale > maxResolution.y)
        {
            width = maxResolution.x;
            height = maxResolution.y;
        }
        else
        {
            width = Mathf.CeilToInt(Screen.width * scale);
            height = Mathf.CeilToInt(Screen.height * scale);
        }

        return renderTextureInstance.width == width && renderTextureInstance.height == height;
    }
}
