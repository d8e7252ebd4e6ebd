/*
 * Keeps a UI Text showing the localized string for id, refreshing it on enable, on Start and on
 * every LanguageChangeEvent while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Briralio
{
    public class SetLocalizedText : MonoBehaviour
    {
        [Header("No spaces/use underscores"), SerializeField]
        private string id;

        [Space, SerializeField]
        private Text text;

        
        private SystemLanguage Language => GameManager.CurrentLanguage;


        private void OnEnable()
        {
            // The method group creates a new delegate on each call, but same target and method
            // make it equal to the one OnDisable passes, so removal finds this entry.
            EventManager.AddGlobalListener<LanguageChangeEvent>(HandleEventDelegate);
            UpdateText();
        }
        private void OnDisable()
        {
            EventManager.RemoveGlobalListener<LanguageChangeEvent>(HandleEventDelegate);
        }
        public void Start()
        {
            UpdateText();
        }


        [ContextMenu("Update Text")]
        private void UpdateText()
        {
            text.SetLocalizedText(id);
        }
        private void OnValidate()
        {
            if (!text) { text = GetComponent<Text>(); }

            if (id.IsNullOrEmpty()) { return; }

            // Spaces become underscores before trimming, so 'main menu' becomes 'MAIN_MENU', and
            // outer spaces turn into underscores that Trim no longer removes.
            id = id.Replace(' ', '_');
            id = id.ToUpper();
            id = id.Trim();
        }
        private void HandleEventDelegate(LanguageChangeEvent e)
        {
            UpdateText();
        }
    }
}
