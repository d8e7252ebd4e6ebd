namespace Briralio
{
    using CUDLR;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Moves a highlight frame over the current Selectable and turns directional, confirm, cancel
    /// and page input into selection changes. The registry of Selectables is static, so every
    /// instance shares one list, sorted by Selectable.CompareTo.
    /// </summary>
    public class MenuNavigationHandler : MonoBehaviour
    {
        #region Variables

        #region Inspector Fields

        [Space, SerializeField] private UIMenuNavigationSelection selectionPrefab = null;
        [SerializeField] private Color selectionColor = Color.yellow;

        #endregion

        #region Private Fields

        /// <summary>
        /// Created in Awake only when selectionPrefab is set. Every method that touches it returns
        /// early when it is null.
        /// </summary>
        private UIMenuNavigationSelection selectionInstance = null;

        /// <summary>
        /// Represents the last selectable before <see cref="CurrentSelection"/>.
        /// </summary>
        private Selectable lastSelectable = null;

        /// <summary>
        /// The stack of parent panels (for other UI menus).
        /// </summary>
        private Stack<Selectable> parentSelectables = null;

        private GraphicRaycaster graphicRaycaster = null;

        private const string NULL_STRING = "NULL";

        /// <summary>
        /// Only the initial capacity of the stack. Stack&lt;T&gt; grows past it, so deeper nesting
        /// is not rejected.
        /// </summary>
        private const int MAX_NESTED_PANEL_COUNT = 10;
        /// <summary>
        /// The lerp factor is unscaledDeltaTime * speed, so the frame keeps moving while
        /// Time.timeScale is 0. At 60 fps this is about 0.4 of the remaining gap per frame.
        /// </summary>
        private const float SELECTION_PIVOT_LERP_SPEED = 24.0f;
        /// <summary>
        /// At 60 fps this is about 0.2 of the remaining position gap per frame. The frame eases in
        /// and never lands exactly on the target.
        /// </summary>
        private const float SELECTION_POS_LERP_SPEED = 12.0f;

        private const string LOG_TAG = "↔" + nameof(MenuNavigationHandler);

        #endregion

        #region Static Fields

        /// <summary>
        /// Shared by every handler and filled by Selectable.OnEnable and OnDisable. It can hold
        /// entries before any handler's Awake has run.
        /// </summary>
        private static List<Selectable> selectables = null;
        private static ILogger m_Logger = new Logger(Debug.unityLogger);

        #endregion

        /// <summary>
        /// Keeps track of the amount of instances that exist.
        /// </summary>
        public static int MenuNavHandlerCount
        {
            get; private set;
        }

        /// <summary>
        /// Returns whether or not this component should log information.
        /// </summary>
        private bool ShouldLog { get { return m_Logger.logEnabled; } }

        /// <summary>
        /// Represents the current InputHandler instance.
        /// </summary>
        public InputHandler m_InputHandler { get; private set; }

        /// <summary>
        /// Returns the amount of nested panels the stack is currently holding.
        /// </summary>
        public int NestedPanelCount
        {
            get { return parentSelectables != null ? parentSelectables.Count : 0; }
        }
        
        /// <summary>
        /// The panel/root object that represents the top of the <see cref="parentSelectables"/> stack.
        /// Returns null if the stack is empty.
        /// </summary>
        public Selectable CurrentParentPanel
        {
            get { return NestedPanelCount > 0 ? parentSelectables.Peek() : null; }
        }

        /// <summary>
        /// Represents the currently selected <see cref="Selectable"/> instance.
        /// </summary>
        public Selectable CurrentSelection
        {
            get; private set;
        }

        /// <summary>
        /// Gets the list of registered selectables (created on access).
        /// </summary>
        private static List<Selectable> m_Selectables
        {
            get
            {
                if (selectables == null)
                {
                    selectables = new List<Selectable>();
                }

                return selectables;
            }
        }

        public MenuNavigationHandler()
        {
            // This runs for every instance and turns logging off on the shared static logger, so
            // re-enabling it has to happen after construction.
            m_Logger.logEnabled = false;
        }

        private void Awake()
        {
            // Selectable.BelongsTo reads this count. It must stay in step with the decrement in
            // OnDestroy.
            MenuNavHandlerCount++;

            graphicRaycaster = GetComponent<GraphicRaycaster>();
            parentSelectables = new Stack<Selectable>(MAX_NESTED_PANEL_COUNT);

            if (selectables == null)
            {
                selectables = new List<Selectable>();
            }

            // Create the selection graphic
            if (selectionPrefab != null)
            {
                selectionInstance = Instantiate(selectionPrefab);
                // Parented with worldPositionStays false, so the prefab keeps its local layout
                // under this canvas.
                selectionInstance.m_RectTransform.SetParent(transform, false);
                // Last sibling draws on top of the other children. LateUpdate repeats this each
                // frame in case other children are added later.
                selectionInstance.m_RectTransform.SetAsLastSibling();
                UpdateSelectionColor(selectionColor);
                UpdateSelectionInstanceStatus();
            }

            // The event subscriptions last from Awake to OnDestroy, so registry changes are still
            // tracked while the component is disabled.
            SubscribeLifetimeEvents(true);
        }

        private void Start()
        {
            // SetInputHandler toggles enabled, which runs OnDisable and then OnEnable. That
            // removes and re-adds the input subscriptions against the new handler.
            SetInputHandler(GetComponent<InputHandler>());
            UpdateSelectionInstanceStatus();
        }

        public void UpdateSelectionColor(Color newColor)
        {
            if (!selectionInstance)
                return;

            Image[] images = selectionInstance.GetComponentsInChildren<Image>();
            for (int i = 0; i < images.Length; ++i)
            {
                images[i].color = newColor;
            }
        }

        private void OnDestroy()
        {
            MenuNavHandlerCount--;
            SubscribeLifetimeEvents(false);
        }

        private void OnEnable()
        {
            SubscribeInputEvents(true);
        }

        private void OnDisable()
        {
            // Deselect runs before the input events are unsubscribed, so the MenuNavigationEvent
            // carrying null is queued while this handler is still wired.
            Deselect();
            SubscribeInputEvents(false);
        }

        private void LateUpdate()
        {
            // The raycaster is off while the cursor is locked, so stray pointer hits cannot change
            // the selection during keyboard or controller use.
            graphicRaycaster.enabled = CursorProvider.GetLockState() != CursorProvider.LockState.Locked;

            if (!CurrentSelection || !selectionInstance)
                return;

            // Move the selection graphic towards the current selection
            RectTransformExtensions.SetSize(selectionInstance.m_RectTransform, RectTransformExtensions.GetSize(CurrentSelection.m_RectTransform));
            // Size is copied at once, but pivot and position are lerped, so the frame slides
            // toward the new target over several frames.
            selectionInstance.m_RectTransform.pivot = Vector2.Lerp(selectionInstance.m_RectTransform.pivot, CurrentSelection.m_RectTransform.pivot, Time.unscaledDeltaTime * SELECTION_PIVOT_LERP_SPEED);
            selectionInstance.m_RectTransform.position = Vector3.Lerp(selectionInstance.m_RectTransform.position, CurrentSelection.m_RectTransform.position, Time.unscaledDeltaTime * SELECTION_POS_LERP_SPEED);
            // Re-asserted every frame so the frame stays drawn above siblings that are added
            // later.
            selectionInstance.m_RectTransform.SetAsLastSibling();
        }

        #region Static Methods        
        public static void AddSelectable(Selectable s)
        {
            // Duplicates are ignored so that repeated OnEnable calls do not queue extra register
            // events.
            if (m_Selectables.Contains(s))
                return;
            // The m_Selectables access on the previous line guarantees the backing list exists
            // here.
            selectables.Add(s);
            // List.Sort uses Selectable.CompareTo: higher priority first, then higher on screen.
            // Index 0 is therefore the default selection everywhere.
            selectables.Sort();
            EventManager.QueueGlobalEvent(new RegisterSelectableEvent(null, s));
        }

        public static void RemoveSelectable(Selectable s)
        {
            // The event is queued only when an entry was actually removed. Removing an unknown
            // Selectable does nothing.
            if (selectables.Remove(s))
            {
                EventManager.QueueGlobalEvent(new ExpungeSelectableEvent(null, s));
            }
        }

        private void UpdateSelectionInstanceStatus()
        {
            if (selectionInstance)
            {
                // This toggles the component, not the GameObject.
                // UpdateSelectionGraphicActiveStatus controls the GameObject.
                selectionInstance.enabled = selectables != null && selectables.Count > 0;
            }
        }

        private void SubscribeLifetimeEvents(bool subscribe)
        {
            if (subscribe)
            {
                EventManager.AddGlobalListener<MenuForceHighlightEvent>(HandleOnForcedHighlight);
                EventManager.AddGlobalListener<RegisterSelectableEvent>(HandleOnRegisterSelectable);
                EventManager.AddGlobalListener<ExpungeSelectableEvent>(HandleOnExpungeSelectable);
            }
            else
            {
                EventManager.RemoveGlobalListener<MenuForceHighlightEvent>(HandleOnForcedHighlight);
                EventManager.RemoveGlobalListener<RegisterSelectableEvent>(HandleOnRegisterSelectable);
                EventManager.RemoveGlobalListener<ExpungeSelectableEvent>(HandleOnExpungeSelectable);
            }
        }
        #endregion

        private void SubscribeInputEvents(bool shouldSubscribe)
        {
            if (m_InputHandler == null)
                return;

            if (shouldSubscribe)
            {
                m_InputHandler.OnUp += HandleOnNavigateUp;
                m_InputHandler.OnDown += HandleOnNavigateDown;
                m_InputHandler.OnLeft += HandleOnNavigateLeft;
                m_InputHandler.OnRight += HandleOnNavigateRight;
                m_InputHandler.OnPageLeft += HandleOnPageLeft;
                m_InputHandler.OnPageRight += HandleOnPageRight;
                m_InputHandler.OnConfirm += HandleOnConfirm;
                m_InputHandler.OnCancel += HandleOnCancel;
            }
            else
            {
                m_InputHandler.OnUp -= HandleOnNavigateUp;
                m_InputHandler.OnDown -= HandleOnNavigateDown;
                m_InputHandler.OnLeft -= HandleOnNavigateLeft;
                m_InputHandler.OnRight -= HandleOnNavigateRight;
                m_InputHandler.OnPageLeft -= HandleOnPageLeft;
                m_InputHandler.OnPageRight -= HandleOnPageRight;
                m_InputHandler.OnConfirm -= HandleOnConfirm;
                m_InputHandler.OnCancel -= HandleOnCancel;
            }
        }

        /// <summary>
        /// Method that is called when changing selections. Has the option to recursively
        /// check if <paramref name="s"/> has children, and select them instead.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="children"></param>
        public void Select(Selectable s, bool children = false)
        {
            // Reselecting the current item returns early, so no duplicate navigation event, sound
            // or bounce is produced.
            if (s == null || s == CurrentSelection)
                return;

            // Takes the first child that is active and enabled. If no child qualifies, s itself is
            // selected.
            if (children && s.HasChildren)
            {
                for (int i = 0; i < s.m_ChildComponents.Length; ++i)
                {
                    if (s.m_ChildComponents[i].IsSelectable)
                    {
                        Select(s.m_ChildComponents[i], false);
                        return;
                    }
                }
            }

            lastSelectable = CurrentSelection;
            CurrentSelection = s;

            // In the event that CurrentSelection is null (ex. UIMainMenu's FindSelectable returning
            // null for the "Exit" button), set CurrentSelection to lastSelectable to avoid this.
            if (CurrentSelection == null)
            {
                CurrentSelection = lastSelectable;
            }

            // Every Selectable listens for this event. The chosen one plays a sound, tints and
            // bounces, and all others revert their tint.
            EventManager.QueueGlobalEvent(new MenuNavigationEvent(this, this, CurrentSelection));
        }

        /// <summary>
        /// Cleans up the current selection.
        /// </summary>
        private void Deselect()
        {
            if (ShouldLog) m_Logger.Log(LOG_TAG, "Deselecting...", this);

            lastSelectable = CurrentSelection;
            CurrentSelection = null;
            UpdateSelectionInstanceStatus();

            // Fire event...
            EventManager.QueueGlobalEvent(new MenuNavigationEvent(this, this, CurrentSelection));
        }

        /// <summary>
        /// Should be called whenever the player enters a panel.
        /// </summary>
        private void EnterPanel(Selectable s, bool addToStack = true)
        {
            // No-op
        }

        /// <summary>
        /// Should be called whenever the player exits a panel.
        /// </summary>
        private void ExitPanel(Selectable s)
        {
            // With no panel on the stack, exiting clears the selection entirely.
            if (NestedPanelCount == 0)
            {
                // We are not within a panel/nested panels, so we close every panel
                Deselect();
                return;
            }

            // Only exits when s is the top panel. A request for any other panel is ignored.
            if (CurrentParentPanel == s)
            {
                ExitPanel();
            }
        }

        /// <summary>
        /// Should be called whenever the player exits a panel.
        /// </summary>
        private void ExitPanel()
        {
            Selectable panel = null;

            // Pops panels until one that is still active is found or the stack is empty.
            while (NestedPanelCount > 0 && (panel == null || !panel.IsSelectable))
            {
                // Remove the parent from the stack--we're leaving it, after all!
                panel = RemoveParent();

                // If there's another nested panel, peek at that instead.
                if (NestedPanelCount > 0 && CurrentParentPanel.IsSelectable)
                {
                    panel = CurrentParentPanel;
                }
            }

            // This dereferences panel. The loop only runs while the stack is non-empty, so the
            // stack must hold at least one entry when this is called.
            if (!panel.IsSelectable)
            {
                panel = null;
            }

            // While we're at it, CurrentSelection is now be pointing to a Selectable within
            // the previous panel, but we are no longer within one!
            // Perfect time to reset CurrentSelection if need-be.
            FinalizeExitPanelSelection(panel);
        }

        /// <summary>
        /// Finalizes what <see cref="Selectable"/> instance should be selected after leaving a panel.
        /// Method handles all possible cases as well, so no extra action required outside of called this.
        /// </summary>
        /// <param name="s"></param>
        private void FinalizeExitPanelSelection(Selectable s)
        {
            if (ShouldLog)
            {
                m_Logger.Log(
                    LOG_TAG,
                    string.Format(
                    "FinalizeExitPanelSelection(), determined <b>{0}</b> as next selection...",
                    s != null ? s.name : NULL_STRING),
                    this);
            }

            if (s == null)
            {
                // We are no longer within a panel, therefore find the first selectable in the list
                // and select it
                Select(FindSelectable(null, Vector3.zero));
            }
            else
            {
                // Select the parent panel
                Select(s, CurrentParentPanel == s);
            }
        }

        private void UpdateSelectionGraphicActiveStatus(Selectable s)
        {
            if (selectionInstance)
            {
                selectionInstance.gameObject.SetActive(s != null);
            }
        }

        /// <summary>
        /// Method that handles the handler's 'confirm' input event. Should take the
        /// currently selected item, and do some logic.
        /// </summary>
        private void Confirm(bool shouldPlaySound = true)
        {
            // Ensure selection still exists on the confirm input
            if (CurrentSelection == null || !CurrentSelection.IsSelectable)
            {
                // Confirm is spent recovering a lost or inactive selection and does not click
                // anything on this press.
                Select(FindSelectable(CurrentSelection, Vector3.zero));
                return;
            }

            if (ShouldLog)
            {
                m_Logger.Log(LOG_TAG, string.Format("<color=green>Confirm</color>, {0}\nCurrentParentPanel = {1}",
                        CurrentSelection,
                        CurrentParentPanel ? CurrentParentPanel.name : NULL_STRING),
                    this);
            }

            CurrentSelection.Confirm(shouldPlaySound);
        }

        /// <summary>
        /// Method that handles the handler's 'cancel' input event.
        /// </summary>
        private void Cancel()
        {
            if (ShouldLog)
            {
                m_Logger.Log(LOG_TAG, string.Format("<color=red>Cancel</color>, {0}\nCurrentParentPanel = {1}",
                        CurrentSelection,
                        CurrentParentPanel ? CurrentParentPanel.name : NULL_STRING),
                    this);
            }

            // If we are within a panel, and cancel is pressed, send the player out of the panel (if possible)
            if (NestedPanelCount > 0)
            {
                PlayCancelSound();
                ExitPanel();

                // Invoke event for UIPanel
                EventManager.QueueGlobalEvent(new MenuCancelEvent(this, this, CurrentSelection));
                return;
            }

            // Should we find the backSelectable that overrides our selection?
            // Note: if backSelectable is null, logically we should just select the CurrentSelection.
            // Due to upstream error, this might become null, but we have some safety in-place
            // to ensure that this doesn't happen.
            Selectable backSelectable = FindBackSelectable();
            if (backSelectable)
            {
                // Pressing cancel while the back button is already selected clicks it. Only the
                // cancel sound plays; the confirm sound is suppressed.
                if (CurrentSelection == backSelectable)
                {
                    // Simulate confirm on backSelectable
                    PlayCancelSound();
                    Confirm(false);
                }
                else
                {
                    Select(backSelectable);
                }

                return;
            }

            // Ensure selection still exists on cancel, logically we should return the player
            // to selecting something
            if (CurrentSelection == null || !CurrentSelection.IsSelectable)
            {
                Select(FindSelectable(CurrentSelection, Vector3.zero));
                return;
            }
        }

        private void AddParent(Selectable s)
        {
            // Check if the stack already contains this parent
            if (parentSelectables.Contains(s))
                return;

            parentSelectables.Push(s);

            if (ShouldLog)
            {
                m_Logger.Log(
                    LOG_TAG,
                    string.Format("Adding Parent Panel, <b>{0}</b>", CurrentParentPanel ? CurrentParentPanel.name : NULL_STRING),
                    this);
            }
        }

        private Selectable RemoveParent()
        {
            if (NestedPanelCount == 0)
            {
                // No point in going any further
                return null;
            }

            Selectable selected = parentSelectables.Pop();

            if (ShouldLog)
            {
                m_Logger.Log(LOG_TAG,
                    string.Format(
                        "Popped <b>{0}</b> off of Parent Panel stack!\nCurrent Parent Panel = <b>{1}</b>",
                        selected.name,
                        CurrentParentPanel ? CurrentParentPanel.name : NULL_STRING),
                    this);
            }

            return selected;
        }
        #endregion

        private void HandleOnRegisterSelectable(RegisterSelectableEvent e)
        {
            UpdateSelectionInstanceStatus();

            // Auto-selects only when the very first Selectable registers. Later registrations
            // leave the current selection alone.
            if (selectables.Count == 1)
            {
                Select(selectables[0]);
            }
        }

        private void HandleOnExpungeSelectable(ExpungeSelectableEvent e)
        {
            UpdateSelectionInstanceStatus();

            if (selectables.Count > 0)
            {
                // Any removal moves the selection to index 0, even when the removed item was not
                // the one selected.
                Select(selectables[0]);
            }
        }

        private void HandleOnConfirm(object sender, System.EventArgs e)
        {
            // Every input handler returns early on an empty registry, so the methods they call can
            // read index 0 without checking.
            if (selectables.Count == 0)
                return;
            Confirm();
        }

        public void HandleOnCancel(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            Cancel();
        }

        private void HandleOnNavigateUp(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            Navigate(Vector3.up);
        }

        private void HandleOnNavigateDown(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            Navigate(Vector3.down);
        }

        private void HandleOnNavigateLeft(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            Navigate(Vector3.left);
        }

        private void HandleOnNavigateRight(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            Navigate(Vector3.right);
        }

        private void HandleOnPageLeft(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            EventManager.QueueGlobalEvent(new MenuPageFlipEvent(this, this, Vector2.left));
        }

        private void HandleOnPageRight(object sender, System.EventArgs e)
        {
            if (selectables.Count == 0)
                return;
            EventManager.QueueGlobalEvent(new MenuPageFlipEvent(this, this, Vector2.right));
        }

        private void HandleOnForcedHighlight(MenuForceHighlightEvent e)
        {
            Select(e.m_Selectable);
        }

        /// <summary>
        /// Method that handles the handler's vertical/horizontal navigation. Allows us to
        /// move around the screen with a keyboard/controller.
        /// </summary>
        /// <param name="dir"></param>
        private void Navigate(Vector3 dir)
        {
            // Ensure that we are not null here, if so, then return this first
            // one in the list
            if (!CurrentSelection && selectables.Count > 0)
            {
                Select(selectables[0]);
                return;
            }

            // Account for scrollbars (when pressing up or down)
            if (Mathf.Abs(dir.y) > float.Epsilon && Mathf.Abs(dir.y) >= Mathf.Abs(dir.x))
            {
                // Find scrollbar, if it exists
                Scrollbar[] scrollbars = FindObjectsOfType<Scrollbar>();

                // Update the found scrollbar(s)
                foreach (Scrollbar sb in scrollbars)
                {
                    if (sb.isActiveAndEnabled)
                    {
                        sb.value += dir.y * sb.size;
                    }
                }
            }

            // Select the dir
            Select(FindSelectable(CurrentSelection, transform.TransformDirection(dir)));
        }

        /// <summary>
        /// Returns the next element in the selectable array.
        /// </summary>
        /// <returns></returns>
        public Selectable NextSelectable(Selectable fro)
        {
            // Try to find the from element
            if (fro == null)
            {
                // Index 0 is read without a count check, so the list must not be empty here.
                return selectables[0];
            }

            // Get index and add
            int index = selectables.IndexOf(fro) + 1;

            // Ensure in array
            if (index >= selectables.Count)
            {
                index = 0;
            }

            // Return the next selectable
            return selectables[index];
        }

        /// <summary>
        /// Returns the previous element in the selectable array.
        /// </summary>
        /// <returns></returns>
        public Selectable PreviousSelectable(Selectable fro)
        {
            // Try to find the from element
            if (fro == null)
            {
                return selectables[0];
            }

            // An unknown item gives -2. It is below 0, so it wraps to the last index, the same as
            // the first item does.
            int index = selectables.IndexOf(fro) - 1;

            // Ensure in array
            if (index < 0)
            {
                index = selectables.Count - 1;
            }

            // Return the previous selectable
            return selectables[index];
        }

        /// <summary>
        /// Returns the point on the edge of the rect that lies in the given direction from its center.
        /// </summary>
        /// <param name="rectTransform"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        private Vector3 GetPointOnRectEdge(RectTransform rectTransform, Vector2 dir)
        {
            if (rectTransform == null)
            {
                return Vector3.zero;
            }

            if (dir != Vector2.zero)
            {
                // Dividing by the largest component puts the point on the rect's edge rather than
                // on a circle. For example, (1,1) stays (1,1) and hits the corner, while (2,1)
                // becomes (1,0.5) and hits the right edge halfway up.
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }

            dir = rectTransform.rect.center + Vector2.Scale(rectTransform.rect.size, dir * 0.5f);
            return dir;
        }

        private Selectable FindBackSelectable()
        {
            // The first back button in sort order wins, so the highest priority one is chosen.
            for (int i = 0; i < selectables.Count; ++i)
            {
                if (selectables[i].IsBackButton)
                {
                    return selectables[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Method that finds the next selectable item, given a direction and a point to
        /// search from.
        /// </summary>
        /// <param name="fro"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public Selectable FindSelectable(Selectable fro, Vector2 dir)
        {
            // Store selectables into array
            var selectableCopies = selectables.ToArray();

            // Get the length of the array
            int length = selectableCopies.Length;

            if (ShouldLog)
            {
                string result = $"Possible Selections: ({length})";
                for (int i = 0; i < length; ++i)
                {
                    result += "\n\t• <i>" + selectableCopies[i].name + "</i>";
                }

                m_Logger.Log(LOG_TAG, result, this);
            }

            // Try to find the from element
            if (fro == null)
            {
                // With no from item, the search starts from the previous selection, or returns
                // index 0 if there is none.
                if (lastSelectable)
                {
                    fro = lastSelectable;
                }
                else if (lastSelectable == null && length > 0)
                {
                    return selectableCopies[0];
                }

                if (fro == null)
                {
                    return null;
                }
            }

            // Begin searching...
            Selectable result_selectable = null;

            // With zero or one candidate there is nothing to compare, and the fallbacks below
            // decide the result.
            if (length > 1)
            {
                dir.Normalize();

                // For searching, we will start off as the last element of the array.
                Vector3 p = fro.m_RectTransform.TransformPoint(fro.m_RectTransform.rect.center);

                float d = float.MaxValue;

                // Search through items...
                for (int i = 0; i < length; ++i)
                {
                    // Take the current selectable we're on
                    Selectable current = selectableCopies[i];

                    // Inside a panel, only direct children of the top panel are eligible. Outside
                    // any panel, items that belong to a panel are excluded.
                    if (current == fro || current == null || (parentSelectables.Count > 0 && !parentSelectables.Peek().IsParent(current))
                        || (parentSelectables.Count == 0 && current.IsWithinPanel))
                    {
                        continue;
                    }

                    if (!current.IsSelectable)
                        continue;

                    RectTransform trans = current.m_RectTransform;
                    Vector2 selectablePos = trans != null ? trans.rect.center : Vector2.zero;

                    // Does the selectable exist within the left/right bounds??
                    Vector3 v = current.transform.TransformPoint(selectablePos) - p;
                    // Depth is ignored, so differences in z between canvases do not bias the
                    // distance.
                    v.z = 0f;

                    float mag = v.magnitude;
                    v.Normalize();

                    float dot = Vector2.Dot(dir, v);
                    // Candidates behind the direction of travel are skipped. Candidates exactly
                    // sideways have a dot of 0 and score 0, which the score check then rejects.
                    if (dot < 0.0f)
                    {
                        continue;
                    }

                    // Distance divided by alignment favours items that are close and straight
                    // ahead. For example, 100 units at dot 1 scores 100, while 80 units at dot 0.5
                    // scores 160, so the first wins.
                    float score = (dot == 0) ? (0) : (mag / dot);
                    if (score > 0.0f && score < d)
                    {
                        d = score;
                        result_selectable = current;
                    }
                }

                // Found nothing, but means we can select the current selectable, do so!
                if (result_selectable == null && fro.IsSelectable)
                {
                    result_selectable = fro;
                }
            }

            // Final fallback: index 0, the highest priority item and the topmost among equal
            // priorities.
            if (result_selectable == null && length > 0)
            {
                // Force the selectable to be the first element in the array
                result_selectable = selectableCopies[0];
            }

            return result_selectable;
        }

        private void SetInputHandler(InputHandler ih)
        {
            if (m_InputHandler == ih)
                return;

            // Disable component (subsequently removes events)
            enabled = false;

            // Bind new input handler
            m_InputHandler = ih;

            // Update the selection graphic's color, also important so it can grab new components
            UpdateSelectionColor(Color.yellow);

            // Re-enable
            enabled = true;
        }

        private void PlayCancelSound()
        {
            ServiceLocator<SFXProvider>.GetService()
                .EnqueueSound(SoundType.MenuCancel, 1f, 1f);
        }

        private List<Selectable> GetSelectablesOfCurrentRoot()
        {
            return GetSelectablesOfRoot();
        }

        private List<Selectable> GetSelectablesOfRoot()
        {
            List<Selectable> selectables;

            if (parentSelectables.Count > 0)
            {
                selectables = m_Selectables.FindAll(s => s.IsSelectable && parentSelectables.Peek().IsParent(s));
            }
            else
            {
                selectables = m_Selectables.FindAll(s => s.ParentPanel == null && s.IsSelectable);
            }

            return selectables;
        }

        [Command("print selectables", "prints selectables for menu nav", true)]
        public static void PrintSelectables()
        {
            string container = "Selectables:";
            for (int i = 0; i < m_Selectables.Count; ++i)
            {
                container += "\n" + selectables[i];
            }

            CUDLR.Console.Log(container);
        }
    }
}
