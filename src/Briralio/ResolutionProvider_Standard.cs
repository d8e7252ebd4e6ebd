/*
 * Sets resolution and fullscreen on Unity's Screen, as the base class does. It adds a coroutine
 * that re-applies a requested resolution once the window size changes.
 */
using System.Collections;
using UnityEngine;

namespace Briralio
{
    
    public class ResolutionProvider_Standard : ResolutionProvider
    {
        public override void Cleanup()
        {
            
        }

        public override void SetResolution(int width, int height)
        {
            Screen.SetResolution(width, height, Screen.fullScreen);
        }
        
        public override void SetResolution(int width, int height, bool fullScreen)
        {
            Screen.SetResolution(width, height, fullScreen);
        }
        
        public override void SetFullscreen(bool value)
        {
            Screen.fullScreen = value;
        }

        IEnumerator SetResolutionAfterResize(Vector2 r)
        {
            // The time limit is five seconds of Time.time, which is scaled game time.
            int maxTime = 5;

            float time = Time.time;
            yield return null;    // wait a frame for it to get set?
            yield return null;
            
            // This is the baseline size, and any later difference from it counts as a resize.
            int lastW = Screen.width;
            int lastH = Screen.height;

            while(Time.time - time < maxTime)
            {
                if(lastW != Screen.width || lastH != Screen.height)
                {
                    Debug.Log("Resize! " + Screen.width + "x" + Screen.height);
                    // Casting to int truncates the Vector2 components, so 1280.9 becomes 1280.
                    // This path exits without firing OnChange.
                    SetResolution((int)r.x, (int)r.y, Screen.fullScreen);
                    yield break;
                }
         
                yield return null;
            }

            // This is reached only when no size change is seen before the time limit runs out.
            FireOnChangeEvent();
            Debug.Log("End waiting");
        }
    }
}
