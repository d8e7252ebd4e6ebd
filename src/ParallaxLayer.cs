using UnityEngine;
using Briralio;

public class ParallaxLayer : MonoBehaviour
{
    [SerializeField]
    private bool shouldFollowYPos = false;
    [SerializeField]
    private float parallaxFactor;
    [Space()]
    [SerializeField]
    private float requiredCameraPosX = -1000.0f; //x value that the camera should be before this layer will move

    ///<summary>
    ///Moves the object to its new position.
    ///</summary>
    public void Move(Vector2 deltaTime)
    {
        // Force as static because in campaign, or other level modes,
        // we do not want these to move
        if (GameCamera.Position.x < requiredCameraPosX)
            return;

        Vector3 newPosition = transform.localPosition;
        // Since delta is old minus new, the layer moves by camera movement times the factor. With
        // a factor of 0.5, a camera move of +2 moves the layer +1. A factor of 0 leaves it fixed
        // in the world.
        newPosition.x -= deltaTime.x * parallaxFactor;

        //Check if moving vertically or horizontally
        if (shouldFollowYPos)
            newPosition.y -= deltaTime.y;

        transform.localPosition = newPosition;
    }

    [ContextMenu("Set Req. Pos X to Current")]
    void SetMinPosXToCurrent()
    {
        requiredCameraPosX = transform.position.x;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(new Vector3(requiredCameraPosX, 100.0f), new Vector3(requiredCameraPosX, -100.0f));
    }
}
