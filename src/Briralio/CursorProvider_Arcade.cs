/*
 * Arcade variant: it maps each lock state directly to Unity's cursor lock mode, but its SetVisible
 * ignores the value and always hides the cursor. It keeps the base DetectLastActiveDevice, which
 * always sets Mouse, so the lock state depends only on the unlock sources.
 */
using UnityEngine;

namespace Briralio
{
    public class CursorProvider_Arcade : CursorProvider 
	{
		public CursorProvider_Arcade()
		{
            
        }

		public override void Cleanup()
		{
            base.Cleanup();
        }

        protected override void SetVisible(bool value)
        {
            // The value is ignored, so the cursor stays hidden even in the Confined and None
            // cases.
            Cursor.visible = false;
        }

        internal override void SetLockMode(LockState state)
        {
            switch (state)
            {
                case LockState.Locked:
                    Cursor.lockState = UnityEngine.CursorLockMode.Locked;
                    SetVisible(false);
                    break;
                case LockState.Confined:
                    Cursor.lockState = UnityEngine.CursorLockMode.Confined;
                    SetVisible(true);
                    break;
                default:
                    Cursor.lockState = UnityEngine.CursorLockMode.None;
                    SetVisible(true);
                    break;
            }
        }
	}
}
