using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// The menu cursor graphic. MenuNavigationHandler parents it, moves it onto the current
    /// selection and colours its images.
    /// </summary>
    public class UIMenuNavigationSelection : MonoBehaviour
    {
        public RectTransform m_RectTransform
        {
            get;
            private set;
        }

        private void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();
        }
    }
}
