/*
 * Wraps Unity's Screen API in overridable methods that read and change the window size and
 * fullscreen state, so a subclass can replace any of them. ToggleFullscreen and
 * GetCurrentResolution call the virtual methods rather than Screen directly, so overrides apply
 * there too. The static OnChange event is shared by every provider instance, and the code here
 * raises it only through FireOnChangeEvent, which subclasses call.
 */
using UnityEngine;

namespace Briralio
{
    public class ResolutionProvider : Service
    {

        
        public ResolutionProvider()
        {
            
        }

        public override void Cleanup()
        {
            
        }

        // Fire events when the resolution/fullscreen changes
        public static event System.EventHandler OnChange;

        // -------------
        // Buttons

        /// <summary>
        /// Toggle fullscreen
        /// </summary>
        public void ToggleFullscreen()
        {
            // The current state is read back before it is inverted, so a call always flips
            // whatever IsFullscreen reports.
            SetFullscreen(!IsFullscreen());
        }

        // -------------
        // Provider features

        public Resolution GetCurrentResolution()
        {
            // Only width and height are filled in from the virtual getters; the other Resolution
            // fields keep their defaults.
            return new Resolution() {
                width = GetScreenWidth(),
                height = GetScreenHeight(),
            };
        }

        public virtual void SetResolution(int width, int height)
        {
            // Keeps the screen's fullscreen state as it is at the time of the call.
            Screen.SetResolution(width, height, Screen.fullScreen);
        }
        
        public virtual void SetResolution(int width, int height, bool fullScreen)
        {
            Screen.SetResolution(width, height, fullScreen);
        }
        
        public virtual void SetFullscreen(bool value)
        {
            Screen.fullScreen = value;
        }
        
        public virtual int GetScreenWidth()
        {
            return Screen.width;
        }
        
        public virtual int GetScreenHeight()
        {
            return Screen.height;
        }
        
        public virtual bool IsFullscreen()
        {
            return Screen.fullScreen;
        }

        protected void FireOnChangeEvent()
        {
            OnChange.Fire(this, System.EventArgs.Empty);
        }
    }
}
