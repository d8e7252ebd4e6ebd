/*
 * Fills a UI Text with the credits: a header with the product name and version, then Unity and
 * InControl version lines, then the localized credits body for id and a localized closing block.
 * It rebuilds on enable, on Start and on every LanguageChangeEvent, subscribing in OnEnable and
 * unsubscribing in OnDisable so a disabled object gets no calls.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Briralio
{
    public class CreditsText : MonoBehaviour
    {
        [Header("No spaces/use underscores"), SerializeField]
        private string id;

        [Space, SerializeField]
        private Text text;

        
        private SystemLanguage Language => GameManager.CurrentLanguage;
        private const string END_CREDITS = "CREDITS_END";
        private const string CREDITS_FORMAT = "CREDITS_{0}";


        private void OnEnable()
        {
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
            // When the DataProvider has no NameData entry for id, it stops here and leaves the
            // current text untouched.
            Databases.NameData _ = ServiceLocator<DataProvider>.GetService().GetEntry<Databases.NameData>(id);
            if (_ == null) { return; }


            string full_version_string = string.Format("{0}\nv{1}\n\n", Application.productName,
                VersionUtility.GetFullVersionString + VersionUtility.GetBuildMode);

            string unity_version_string = string.Format("\nUnity v{0}\n", Application.unityVersion);
            string inControl_version_string = string.Format("InControl v{0}\n\n", InControl.VersionInfo.InControlVersion().ToShortString());

            string extra_string = string.Format("{0}{1}", unity_version_string, inControl_version_string);


            // The localized body has to be written first, because the next two steps append to
            // text.text and then prepend to it.
            text.SetLocalizedText(id);
            text.text += END_CREDITS.GetLocalizedText();

            text.text = full_version_string + extra_string + text.text;
        }
        /// <summary>
        /// Editor-side cleanup: takes a Text from the same GameObject if none is set, then
        /// upper-cases and trims id, so ' credits_a ' becomes 'CREDITS_A'.
        /// </summary>
        private void OnValidate()
        {
            if (!text) { text = GetComponent<Text>(); }

            if (id.IsNullOrEmpty()) { return; }

            id = id.ToUpper();
            id = id.Trim();
        }
        private void HandleEventDelegate(LanguageChangeEvent e)
        {
            UpdateText();
        }
    }
}
