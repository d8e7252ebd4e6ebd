/*
 * Console variant: it uses the same lock mapping as the arcade provider but honors visibility only
 * when running in the Unity editor; in a build the cursor is always hidden. The base device
 * detection always reports Mouse, so the unlock sources alone choose the state.
 */
using UnityEngine;

namespace Briralio
{
    public class CursorProvider_Switch : CursorProvider 
	{
		public CursorProvider_Switch()
		{

        }

		public override void Cleanup()
		{
            base.Cleanup();
        }

        protected override void SetVisible(bool value)
        {
            // The editor check lets the cursor be shown while testing in the editor.
            if(UnityEngine.Application.isEditor)
            {
                UnityEngine.Cursor.visible = value;
            }
            else
            {
                UnityEngine.Cursor.visible = false;
            }
        }

        internal override void SetLockMode(LockState state)
        {
            switch (state)
            {
                case LockState.Locked:
                    Cursor.lockState = CursorLockMode.Locked;
                    SetVisible(false);
                    break;
                case LockState.Confined:
                    Cursor.lockState = CursorLockMode.Confined;
                    SetVisible(true);
                    break;
                default:
                    Cursor.lockState = CursorLockMode.None;
                    SetVisible(true);
                    break;
            }
        }
	}
}
