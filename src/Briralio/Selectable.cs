namespace Briralio
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Registers itself with the shared MenuNavigationHandler list while enabled and reacts to
    /// navigation events and pointer input. The sort order of the list comes from CompareTo.
    /// </summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IComparable<Selectable>
    {
        #region Inspector Fields

        /// <summary>
        /// Determines where the selectable will be placed in the list. If the scores of two selectables is the same,
        /// their y-values will be used as a backup to determine which goes first.
        /// </summary>
        [SerializeField] private int priority = 0;

        [Space, SerializeField] private UnityEvent OnClick = null;
        [Space,SerializeField] private bool shouldIgnoreMouse = false;

        /// <summary>
        /// Does this selectable act as the user 'going back'.
        /// </summary>
        [SerializeField] private bool isBackButton = false;

        #region Tooltip
        [Space, SerializeField] private GameObject tooltipGO = null;
        #endregion

        #region Child
        [Space, SerializeField] private Selectable[] childSelectables = null;
        #endregion

        #region Animation
        [Space,
        SerializeField] private GameObject animateGO = null;
        #endregion

        #endregion

        #region Private Fields

        private Selectable parentPanel;

        private RectTransform rectTransform;
        private Renderer m_Renderer;
        private ScrollRect m_scrollRect;
        private Animator animator;
        private Graphic m_Graphic;
        private Color defaultColor;
        private const string COLOR_PROPERTY = "_Color";

        #region Animation
        private const string NORMAL = "Normal";
        private const string HIGHLIGHTED = "Highlighted";
        private const string PRESSED = "Pressed";
        private const string DISABLED = "Disabled";
        #endregion

        private const string LOG_TAG = nameof(Selectable);

        private static ILogger m_Logger = new Logger(Debug.unityLogger);

        #endregion

        /// <summary>
        /// Returns whether or not this component should log information.
        /// </summary>
        private static bool ShouldLog { get { return m_Logger.logEnabled; } }

        public RectTransform m_RectTransform {
            get;
            private set;
        }

        /// <summary>
        /// Returns whether or not this selectable item is valid to select
        /// (meaning the GameObject is active in the scene).
        /// </summary>
        public bool IsSelectable { get { return isActiveAndEnabled; } }

        /// <summary>
        /// Returns whether or not this selectable is marked as a 'back' button.
        /// </summary>
        public bool IsBackButton { get { return isBackButton; } }

        /// <summary>
        /// Returns whether or not this selectable belongs to a nested panel.
        /// Basically checks if the parent GameObject has a Selectable component.
        /// </summary>
        public bool IsWithinPanel { get { return ParentPanel; } }

        /// <summary>
        /// Check whether or not this selectable instance has any children components.
        /// </summary>
        public bool HasChildren { get { return childSelectables.Length > 0; } }

        /// <summary>
        /// Represents an action that will overwrite how this selectable should
        /// navigate in the UI hierarchy (basically overrides a direction
        /// and invoke something else).
        /// </summary>
        public Action<Vector3> NavigationOverrideAction
        {
            get;
            protected set;
        }

        /// <summary>
        /// Retrieves the parent Selectable of this currently selected
        /// instance.
        /// </summary>
        public Selectable ParentPanel { get { return parentPanel; } }

        /// <summary>
        /// Retrieves the array of child-Selectables that exist under
        /// this specific Selectable instance.
        /// </summary>
        public Selectable[] m_ChildComponents { get { return childSelectables; } }

        private void Awake()
        {
            // Ensure animateGO field is filled (shouldn't end up null)
            if (!animateGO)
            {
                animateGO = gameObject;
            }

            // Cache certain components
            m_Graphic = GetComponent<Graphic>();
            // Requires a Graphic on the same GameObject. Without one this line throws.
            defaultColor = m_Graphic.color;

            // Fill data
            m_RectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Enabling registers the item and disabling removes it, so IsSelectable and the registry
        /// stay consistent for active objects.
        /// </summary>
        private void OnEnable()
        {
            // Display item?
            EventManager.AddGlobalListener<MenuNavigationEvent>(HandleOnMenuNavigation);

            // Approach our version of this bug: Keep each Selectable instance
            // as an entry in a search array.
            MenuNavigationHandler.AddSelectable(this);

        }

        private void OnDisable()
        {
            // No display
            EventManager.RemoveGlobalListener<MenuNavigationEvent>(HandleOnMenuNavigation);

            // Remove from search array
            MenuNavigationHandler.RemoveSelectable(this);
        }

        public void Confirm(bool shouldPlaySound = true)
        {
            // OnClick is an inspector UnityEvent. It must be assigned, otherwise Invoke on a null
            // event throws.
            OnClick.Invoke();

            if (shouldPlaySound)
            {
                PlayConfirmSound();
            }
        }

        private void PlayConfirmSound()
        {
            ServiceLocator<SFXProvider>.GetService()
                .EnqueueSound(SoundType.MenuConfirm, 1f, 1f);
        }

        /// <summary>
        /// Returns the amount of parents this selectable has.
        /// </summary>
        /// <returns></returns>
        public int GetNestedCount()
        {
            Selectable p = ParentPanel;
            int count = 0;

            while (p != null)
            {
                ++count;
                p = p.ParentPanel;
            }

            return count;
        }

        private void DisplayTooltip(bool shouldDisplay)
        {
            if (!tooltipGO)
            {
                return;
            }

            tooltipGO.SetActive(shouldDisplay);
        }

        private void TintGraphic(Color c, bool shouldIgnoreAlpha = true)
        {
            if (shouldIgnoreAlpha)
            {
                // Keeps the current alpha by default, so a highlight tint does not undo a fade.
                c.a = m_Graphic.color.a;
            }

            m_Graphic.color = c;
        }

        private void RevertGraphic()
        {
            // Restores alpha as well, back to the value captured in Awake.
            TintGraphic(defaultColor, false);
        }

        /// <summary>
        /// Checks if the parameter, <paramref name="s"/>, is a child of this instance.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool IsParent(Selectable s)
        {
            // Checks only the direct parent. IsAncestor walks the whole chain.
            return s.ParentPanel == this;
        }

        /// <summary>
        /// Checks if the parameter, <paramref name="s"/>, is a descendant of this instance.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool IsAncestor(Selectable s)
        {
            Selectable p = s.ParentPanel;

            while (p != null)
            {
                if (p == this)
                {
                    return true;
                }

                p = p.ParentPanel;
            }

            return false;
        }

        /// <summary>
        /// Checks if a Selectable instance belongs to another MenuNavigationHandler instance.
        /// 
        /// Although the 'count' check as the first part of the conditional statement will be true in most cases,
        /// there are instances where more than one main menu exists (save select screen really desires this,
        /// the head selectables bounce checking against the whole hierarchy). This covers when it's the only instance,
        /// and also covers when we check whether we should overwrite the selection.
        /// </summary>
        /// <param name="menuNavHandler"></param>
        /// <returns></returns>
        public bool BelongsTo(MenuNavigationHandler menuNavHandler)
        {
            // With exactly one handler, every Selectable belongs to it no matter where it sits in
            // the hierarchy.
            return MenuNavigationHandler.MenuNavHandlerCount == 1 || transform.IsChildOf(menuNavHandler.transform);
        }

        #region Mouse Input
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Prevent callback from doing anything if we want to ignore it
            if (shouldIgnoreMouse)
                return;

            TintGraphic(Color.yellow);

            DisplayTooltip(true);

            if (animator)
            {
                TriggerAnimation(HIGHLIGHTED);
            }
            else
            {
                iTweenBounce();
            }

            // Routes hover through the handler as a forced selection, so keyboard focus follows
            // the mouse.
            EventManager.QueueGlobalEvent(new MenuForceHighlightEvent(this, null, this));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Prevent callback from doing anything if we want to ignore it
            if (shouldIgnoreMouse)
                return;

            RevertGraphic();

            DisplayTooltip(false);

            if (animator)
            {
                TriggerAnimation(NORMAL);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Prevent callback from doing anything if we want to ignore it
            if (shouldIgnoreMouse)
                return;


            Confirm();
           
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Prevent callback from doing anything if we want to ignore it
            if (shouldIgnoreMouse)
                return;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Prevent callback from doing anything if we want to ignore it
            if (shouldIgnoreMouse)
                return;
        }
        #endregion

        #region Animator
        private void TriggerAnimation(string triggername)
        {
            if (animator == null || !animator.isActiveAndEnabled || animator.runtimeAnimatorController == null || string.IsNullOrEmpty(triggername))
                return;

            // Reset to take care of any abnormal animations
            animator.ResetTrigger(NORMAL);
            animator.ResetTrigger(PRESSED);
            animator.ResetTrigger(HIGHLIGHTED);
            animator.ResetTrigger(DISABLED);

            // Set
            animator.SetTrigger(triggername);
        }
        #endregion

        #region iTween
        private void iTweenBounce(float mag = 1.075f, float duration = 0.3f)
        {
            if (!animateGO)
                return;

            // Stops any running tween and resets scale to 1 before punching. Rapid repeats would
            // otherwise stack and leave the object scaled.
            iTween.Stop(animateGO);

            // Reset scale
            animateGO.transform.localScale = Vector3.one;

            // Uniformly scale the transform
            iTween.PunchScale(animateGO, Vector3.one * mag, duration);
        }
        #endregion

        /// <summary>
        /// Event listener for MenuNavigationHandler.
        /// </summary>
        private void HandleOnMenuNavigation(MenuNavigationEvent e)
        {
            // Every enabled Selectable receives every navigation event, from any handler.
            if (e.m_Selectable == this)
            {
                // Sound stuff
                ServiceLocator<SFXProvider>.GetService()
                    .EnqueueSound(SoundType.MenuNavigate, 1f, 1f);

                TintGraphic(Color.yellow);

                // Bounce animation
                iTweenBounce();
            }
            else
            {
                RevertGraphic();
            }
        }

        #region IComparable
        public int CompareTo(Selectable s)
        {
            // Priority check first, in the event that the selectables provided
            // are at the same 'height', we should take account what level it belongs to first
            // (think ulimately of the main menu and its nested submenus!)
            if (s == null)
            {
                // Null sorts after any real Selectable.
                return -1;
            }

            // Arguments are reversed so that higher priority sorts first. For example, priority 5
            // comes before priority 0.
            int rtn = s.priority.CompareTo(priority);

            // Ah well, less so, and wwe'll go by position
            if (rtn == 0)
            {
                // Compare Y position (taking max height of the screen into account)
                Vector3 sPos = s.transform.position;
                // Both heights are scaled by the same factor, so the order matches a plain y
                // comparison. Higher on screen sorts first.
                float sHeight = sPos.y * 1000.0f;

                rtn = sHeight.CompareTo(transform.position.y * 1000.0f);
            }

            return rtn;


        }
        #endregion
    }
}
