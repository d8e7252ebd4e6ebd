/*
 * Desktop variant: it loads the "Sprites" database from Resources and, each frame, sets the cursor
 * texture to the click sprite or the normal sprite. It tracks whether the mouse or another device
 * was used last. Keyboard and gamepad input are both classed as Controller, so the cursor locks
 * even while unlock sources exist.
 */
using UnityEngine;

namespace Briralio
{
	public class CursorProvider_Standard : CursorProvider 
	{
        SpriteTypeDictionaryDatabase spriteDatabase;

		public CursorProvider_Standard()
		{
            spriteDatabase = Resources.Load<SpriteTypeDictionaryDatabase>("Sprites");
        }

		public override void Cleanup()
		{
            base.Cleanup();
        }

        protected override void UpdateCursorImage()
        {
            // Sets the texture every frame with a zero hotspot, so the top-left corner of the
            // sprite is the click point.
            if (isClicked)
                SwapTexture(spriteDatabase.GetElementAt(SpriteType.CursorClick));
            else
                SwapTexture(spriteDatabase.GetElementAt(SpriteType.Cursor));
        }

        protected override void SetVisible(bool value)
        {
            Cursor.visible = value;
        }

        protected override void DetectLastActiveDevice()
        {
            // Mouse is checked first, so a frame with both mouse and keyboard input counts as
            // Mouse. Frames with no input leave the mode unchanged.
            if (HasMouseInput())
            {
                lastDeviceMode = LastDeviceMode.Mouse;
                // Refreshes and fires the change event on every frame that has mouse input, not
                // only when the mode changes.
                UpdateCursorState();
            }
            else if (HasKeyboardInput() || HasInputDeviceInput())
            {
                // Keyboard presses also set Controller, which makes GetLockState lock the cursor.
                lastDeviceMode = LastDeviceMode.Controller;
                UpdateCursorState();
            }
        }

        internal override void SetLockMode(LockState state)
        {
            switch (state)
            {
                case LockState.Locked:
                    // Locks fully only in the Game state; in any other state the cursor is
                    // confined to the window but still hidden.
                    Cursor.lockState = (GameManager.m_GameState == GameStateType.Game)
                        ? CursorLockMode.Locked
                        : CursorLockMode.Confined;
                    Cursor.visible = false;
                    break;
                case LockState.Confined:
                    Cursor.lockState = UnityEngine.CursorLockMode.Confined;
                    Cursor.visible = true;
                    break;
                default:
                    Cursor.lockState = UnityEngine.CursorLockMode.None;
                    Cursor.visible = true;
                    break;
            }
        }

        private bool HasInputDeviceInput()
        {
            // Asks InControl whether any button on the active device was pressed this frame.
            return InControl.InputManager.ActiveDevice.AnyButtonWasPressed;
        }
    }
}
