/*
 * Shows 'v' followed by the full version string in a UI Text, once at Start or from the editor
 * context menu.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Briralio
{
    public class VersionText : MonoBehaviour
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
            text.text = string.Format("v{0}", VersionUtility.GetFullVersionString);
        }
    }
}
