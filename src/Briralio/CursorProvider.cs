/*
 * Decides whether the system cursor is free or locked from two inputs: a static set of objects
 * that have asked for it to be free, and the device that was last active. Update runs each frame:
 * it detects the device, records whether the left button is held and refreshes the cursor image.
 * UpdateCursorState computes the lock state, passes it to SetLockMode and fires a global change
 * event. The base hooks do nothing or always report Mouse, and platform subclasses override them.
 */
using System.Collections.Generic;

using CUDLR;

namespace Briralio
{
    public class CursorProvider : Service, IService
	{
        protected static LastDeviceMode lastDeviceMode;

        internal enum LockState
        {
            None,
            Confined,
            Locked
        }
        protected enum LastDeviceMode
        {
            Mouse,
            Keyboard,
            Controller
        }

        internal static event System.EventHandler OnCursorStateChangeGlobal;

        /// <summary>
        /// Sources are stored at most once. Repeated UnlockCursor calls from the same object count
        /// once, and a single LockCursor from it removes the request.
        /// </summary>
        private static HashSet<object> unlockSources;
        
        protected bool isClicked = true;

        public CursorProvider ()
		{
			// Created once and kept across instances, so requests registered with an earlier
			// provider still count.
			if(unlockSources == null)
			{
				unlockSources = new HashSet<object>();
			}
            // Each new provider resets the device to Mouse and applies the resulting state at
            // once.
            lastDeviceMode = LastDeviceMode.Mouse;
            UpdateCursorState();
        }

        public void Update()
        {
            DetectLastActiveDevice();
            // Records whether the left button is held this frame; UpdateCursorImage runs after it
            // and can use the value.
            isClicked = UnityEngine.Input.GetMouseButton(0);
            UpdateCursorImage();
        }

        protected virtual void UpdateCursorImage()
        {

        }

        public override void Cleanup()
		{
            // Releases and shows the cursor whatever state was set before.
            UnityEngine.Cursor.lockState = UnityEngine.CursorLockMode.None;
            UnityEngine.Cursor.visible = true;
		}
        
		public void SwapTexture(UnityEngine.Sprite sprite)
		{
	        SwapTexture(sprite.texture);
		}

		public void SwapTexture(UnityEngine.Texture2D texture)
		{
            UnityEngine.Cursor.SetCursor(texture, UnityEngine.Vector2.zero, UnityEngine.CursorMode.Auto);
		}

        public void LockCursor(object source)
        {
			// The state is refreshed and the event fired even if the source was not in the set,
			// unlike UnlockCursor.
			unlockSources.Remove(source);
			UpdateCursorState ();
        }

		public void UnlockCursor(object source)
		{
			//The HashSet returns true if it doesn't already contains the added object
			if(unlockSources.Add(source))
			{
				// Refreshes only when the set actually changed.
				UpdateCursorState ();
			}
		}

        protected virtual void SetVisible(bool value)
        {
            
        }

        protected virtual void DetectLastActiveDevice()
        {
            lastDeviceMode = LastDeviceMode.Mouse;
        }

        internal void UpdateCursorState()
		{
            SetLockMode(GetLockState());
			EventHandlerExtensions.Fire(OnCursorStateChangeGlobal);
		}

        internal virtual void SetLockMode(LockState state)
        {

        }

        internal static LockState GetLockState()
        {
            // The cursor is free only when at least one source wants it free and the last device
            // was the mouse; otherwise it is Locked. This method never returns Confined. For
            // example, one registered menu plus a controller press gives Locked.
            return unlockSources.Count > 0 && lastDeviceMode == LastDeviceMode.Mouse ? LockState.None : LockState.Locked;
        }
        
        protected bool HasMouseInput()
		{
            // Counts movement on either axis, any of the three buttons or any scroll as mouse
            // activity.
            return UnityEngine.Input.GetAxis("Mouse X") != 0 || UnityEngine.Input.GetAxis("Mouse Y") != 0
                || UnityEngine.Input.GetMouseButton(0) || UnityEngine.Input.GetMouseButton(1) || UnityEngine.Input.GetMouseButton(2)
                || UnityEngine.Input.mouseScrollDelta != UnityEngine.Vector2.zero;
		}

        protected bool HasKeyboardInput()
        {
            // Input.anyKey also reports mouse buttons, so mouse activity is excluded to leave only
            // keyboard presses.
            return (UnityEngine.Input.anyKey || UnityEngine.Input.anyKeyDown) && !HasMouseInput();
        }

		/// <summary>
		/// CUDLR console command that lists each source as its ToString text.
		/// </summary>
		[Command("print cursor unlockers", "prints objects freeing cursor", true)]
		public static void PrintUnlockSources()
		{
			string s = "Cursor Unlock sources:";
			foreach (var obj in unlockSources) 
			{
				s += "\n" + obj;
			}
            CUDLR.Console.Log(s);
		}
	}
}
