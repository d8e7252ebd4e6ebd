/*
 * Displays one tally row in Unity UI: an icon, a label, a description, a numeric amount and a
 * fill-based progress bar. Callers push values through the internal setters into the serialized
 * Image and Text references. The class keeps no state beyond the shared default silver colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralio {
    public class UIRecordTally : MonoBehaviour {
        [SerializeField] private Image icon;
        [SerializeField] private Image background;
        [Space]
        [SerializeField] private Text labelText;
        [SerializeField] private Text descriptionText;
        [SerializeField] private Text amountText;
        [Space]
        [SerializeField] private Image progressBar;
        [SerializeField] private Image progressBarBG;

        /// <summary>
        /// Default description colour used by the one-argument UpdateDescription overload.
        /// </summary>
        private static Color silver = new Color(0.75f, 0.75f, 0.75f, 1);

        internal void SetVisible(bool value) {
            gameObject.SetActive(value);
        }

        internal void UpdateIcon(Sprite s) {
            this.icon.sprite = s;
        }

        internal void UpdateLabel(string label, TextAnchor textAnchor = TextAnchor.UpperLeft) {
            this.labelText.text = label;
            this.labelText.alignment = textAnchor;
        }

        internal void UpdateDescription(string label) {
            UpdateDescription(label, silver);
        }

        internal void UpdateDescription(string label, Color color) {
            this.descriptionText.text = label;
            this.descriptionText.color = color;
        }

        internal void UpdateAmount(int amount) {
            // Negative amounts display as 0; "#,##0" groups thousands, so 1234567 shows as
            // "1,234,567" under a culture that uses commas.
            this.amountText.text = Mathf.Max(0, amount).ToString("#,##0");
        }
        internal void UpdateProgress01(float amount01) {
            this.progressBar.fillAmount = amount01;
            // The background is hidden when progress is zero or negative, so an empty bar draws
            // nothing.
            this.progressBarBG.enabled = amount01 > 0;
        }

        /// <summary>
        /// Writes the text as given, skipping UpdateAmount's clamping and number formatting.
        /// </summary>
        internal void UpdateAmountString(string amountString) {
            this.amountText.text = amountString;
        }
    }
}
