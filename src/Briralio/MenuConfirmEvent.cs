/*
 * Event for a menu confirm, holding the originating MenuNavigationHandler, the Selectable being
 * confirmed and a sound flag. The references live in serialized private fields behind read-only
 * getters, so UpdateSelectable is the only way to change the target afterwards.
 */
using UnityEngine;


namespace Briralio
{
    public class MenuConfirmEvent : GameEvent
    {
        [SerializeField]
        private MenuNavigationHandler source_MenuNavigationHandler;

        [SerializeField]
        private Selectable target_Selectable;

        public bool ShouldPlaySound { get; private set; }


        public MenuNavigationHandler m_MenuNavigationHandler => source_MenuNavigationHandler;
        public Selectable m_Selectable => target_Selectable;


        #region Constructors
        public MenuConfirmEvent(object sender,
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
        /// Replaces the target Selectable, for example when a listener wants the confirm to land on
        /// another item.
        /// </summary>
        public void UpdateSelectable(Selectable s)
        {
            target_Selectable = s;
        }
        #endregion External Methods
    }
}
