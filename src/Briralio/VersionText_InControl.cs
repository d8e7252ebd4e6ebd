/*
 * Writes 'InControl v' plus the InControl library's short version into a UI Text at Start or from
 * the editor context menu.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Briralio
{
    public class VersionText_InControl : MonoBehaviour
    {
        [Space, SerializeField]
        private Text text;


        public void Start()
        {
            UpdateText();
        }


        [ContextMenu("Update Text")]
        private void UpdateText()
        {
            text.text = string.Format("InControl v{0}", InControl.VersionInfo.InControlVersion().ToShortString());
        }
    }
}
