/*
 * Follows the same refresh cycle as the single-id label, but hands the whole ids array to
 * SetLocalizedText to build the text, and resubscribes to LanguageChangeEvent on every enable.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Briralio
{
    public class SetLocalizedText_Multi : MonoBehaviour
    {
        [Header("No spaces/use underscores"), SerializeField]
        private string[] ids;

        [Space, SerializeField]
        private Text text;

        
        private SystemLanguage Language => GameManager.CurrentLanguage;


        private void OnEnable()
        {
            EventManager.AddGlobalListener<LanguageChangeEvent>(HandleEventDelegate);
            UpdateText();
        }
        private void OnDisable()
        {
            // Unsubscribing while disabled keeps the bus from calling into an inactive label; the
            // equal method-group delegate matches the registered entry.
            EventManager.RemoveGlobalListener<LanguageChangeEvent>(HandleEventDelegate);
        }
        public void Start()
        {
            UpdateText();
        }


        [ContextMenu("Update Text")]
        private void UpdateText()
        {
            text.SetLocalizedText(ids);
        }
        private void OnValidate()
        {
            if (!text) { text = GetComponent<Text>(); }

            // Null or empty entries are skipped; every other entry has spaces turned to
            // underscores and is upper-cased, so 'start game' becomes 'START_GAME'.
            for (int i=0; i<ids.Length; ++i)
            {
                if (ids[i].IsNullOrEmpty()) { continue; }

                ids[i] = ids[i].Replace(' ', '_');
                ids[i] = ids[i].ToUpper();
                ids[i] = ids[i].Trim();
            }
        }
        private void HandleEventDelegate(LanguageChangeEvent e)
        {
            UpdateText();
        }
    }
}
