using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// Shows which page of a paged menu is open, e.g. "2 / 5".
    /// </summary>
    public class HUDPageDisplay : MonoBehaviour
    {
        [SerializeField] private Text pageText = null;

        /// <summary>
        /// page counts from 0 (UIRecords passes the page's index), and is shown counting from 1.
        /// </summary>
        public void UpdateDisplay(int page, int max)
        {
            pageText.text = string.Format("{0} / {1}", page + 1, max);
        }
    }
}
