/*
 * Event for flipping a menu page in direction Dir, carrying its MenuNavigationHandler. The
 * constructor sets no Selectable, so m_Selectable is null until UpdateSelectable is called.
 */
using UnityEngine;


namespace Briralio
{
    public class MenuPageFlipEvent : GameEvent
    {
        [SerializeField]
        private MenuNavigationHandler source_MenuNavigationHandler;

        [SerializeField]
        private Selectable target_Selectable;


        public Vector2 Dir { get; set; }
        public MenuNavigationHandler m_MenuNavigationHandler => source_MenuNavigationHandler;
        public Selectable m_Selectable => target_Selectable;


        #region Constructors
        public MenuPageFlipEvent(object sender,
            MenuNavigationHandler menuNavHandler, Vector2 dir,
            float dispatchDelay = 0.0f)
            : base(sender, dispatchDelay)
        {
            source_MenuNavigationHandler = menuNavHandler;

            Dir = dir;
        }
        #endregion Constructors
        #region External Methods
        /// <summary>
        /// The only way to attach a target Selectable to this event.
        /// </summary>
        public void UpdateSelectable(Selectable s)
        {
            target_Selectable = s;
        }
        #endregion External Methods
    }
}
