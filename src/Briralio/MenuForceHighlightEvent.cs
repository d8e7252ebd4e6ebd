/*
 * Event that forces a highlight, holding the MenuNavigationHandler it came from, the Selectable to
 * highlight and whether a sound should play. The handler and selectable are serialized private
 * fields exposed read-only, so once built only UpdateSelectable can retarget the highlight.
 */
using UnityEngine;


namespace Briralio
{
    public class MenuForceHighlightEvent : GameEvent
    {
        [SerializeField]
        private MenuNavigationHandler source_MenuNavigationHandler;

        [SerializeField]
        private Selectable target_Selectable;

        public bool ShouldPlaySound { get; private set; }


        public MenuNavigationHandler m_MenuNavigationHandler => source_MenuNavigationHandler;
        public Selectable m_Selectable => target_Selectable;


        #region Constructors
        public MenuForceHighlightEvent(object sender,
            MenuNavigationHandler menuNavHandler, Selectable selectable,
            bool shouldPlaySound = true,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            source_MenuNavigationHandler = menuNavHandler;
            target_Selectable = selectable;

            ShouldPlaySound = shouldPlaySound;
        }
        #endregion Constructors
        #region External Methods
        /// <summary>
        /// Swaps the Selectable to highlight; later listeners in the chain read the new target.
        /// </summary>
        public void UpdateSelectable(Selectable s)
        {
            target_Selectable = s;
        }
        #endregion External Methods
    }
}
