/*
 * Subscribes to a ParallaxCamera's translate delegate. On each camera move it shifts every listed
 * ParallaxLayer by the camera's delta and slides certain entities sideways to match the scenery.
 * The camera comes from the inspector or, failing that, from Camera.main in Start; OnDestroy
 * removes the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Briralio;

public class ParallaxBackground : MonoBehaviour
{
    [SerializeField]
    private ParallaxCamera parallaxCamera;
    [SerializeField]
    private List<ParallaxLayer> parallaxLayers;
    /// <summary>
    /// Per-sorting-layer entity speeds. Each is multiplied by the camera's x delta and applied as a
    /// leftward world-space translate.
    /// </summary>
    private const float ENTITY_FG_SPEED = -1.5f;
    private const float ENTITY_BG_SPEED = 0.25f;

    private void Start()
    {
        // Gets parallax camera
        if (parallaxCamera == null)
            parallaxCamera = Camera.main.GetComponent<ParallaxCamera>();
        // Sets delegate in parallax camera
        if (parallaxCamera != null)
            parallaxCamera.onCameraTranslate += Move;
    }
    private void OnDestroy()
    {
        // Removes delegate from parallax camera
        if (parallaxCamera != null)
            parallaxCamera.onCameraTranslate -= Move;
    }

    ///<summary>
    ///Moves each parallax layer at its own speed
    ///</summary>
    ///<param name="deltaTime">The x,y amount that the background should move</param>
    private void Move(Vector2 deltaTime)
    {
        int i = 0;
        for (; i < parallaxLayers.Count; i++)
        {
            parallaxLayers[i].Move(deltaTime);
        }
        MoveEntities(deltaTime);
    }

    private void MoveEntities(Vector2 deltaTime)
    {
        for (int i = EntityManager.Count - 1; i >= 0; i--)
        {
            var ent = EntityManager.m_Observers[i];
            if (ent is PoolSpawner)
                continue;
            // Only Actors whose collider exists but is disabled are moved; pool spawners were
            // already skipped above.
            if (ent && ent is Actor && ent.m_Collider && !ent.m_Collider.enabled)
            {
                float speed = 0.0f;
                switch (ent.m_Renderer.sortingLayerName)
                {
                    case "Foreground/Landscape":
                        speed = ENTITY_FG_SPEED;
                        break;
                    case "Background/Landscape":
                        speed = ENTITY_BG_SPEED;
                        break;
                    default:
                        break;
                }
                // Moving the camera right by 2 gives a delta x of -2. A foreground entity then
                // moves left by -1.5 * -2 = 3 units, a background one moves 0.5 to the right, and
                // entities on other sorting layers have speed 0 and stay put.
                ent.transform.Translate(Vector3.left * speed * deltaTime.x, Space.World);
            }
        }
    }

    public void UpdateLayers(ParallaxLayer[] newLayers)
    {
        // The list is built as a new copy of the array's elements, so later changes to the array
        // do not affect it.
        parallaxLayers = new List<ParallaxLayer>(newLayers);
    }

    [ContextMenu("Get ParallaxLayers In Children")]
    private void GetParallaxLayersInChildren()
    {
        this.parallaxLayers = new List<ParallaxLayer>(GetComponentsInChildren<ParallaxLayer>());
    }

    public int LayerCount
    {
        get
        {
            // Returns zero when the list was never assigned.
            return parallaxLayers != null ? parallaxLayers.Count : 0;
        }
    }
}
