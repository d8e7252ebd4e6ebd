/*
 * Runs an in-game developer console panel that shows CUDLR console output and passes typed
 * commands to CUDLR. Lines from CUDLR.Console.OnChange or the static OnConsoleChange event are
 * queued in consoleEntries. They are written to pooled Text rows only while the component is
 * enabled, so lines that arrive while it is closed are written on the next OpenConsole. Turning
 * the component on unlocks the cursor, pauses time, shows the panel and fires
 * OnEnterConsoleGlobal; turning it off hides the panel, fires OnExitConsoleGlobal, then relocks
 * the cursor and resumes time. Submitting a line runs it, keeps it for Backslash recall, flashes
 * the typed text and scrolls to the end.
 */
using CUDLR;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Briralio
{
    public class Console : PersistentSingleton<Console>
    {
        public static event System.EventHandler<EventArgs<string>> OnConsoleChange;

        public static event System.EventHandler OnEnterConsoleGlobal;

        public static event System.EventHandler OnExitConsoleGlobal;

        /// <summary>
        /// The constructor sets this logger's logEnabled to false, so ShouldLog is false and the
        /// LOG_TAG messages are skipped.
        /// </summary>
        static ILogger m_Logger = new Logger(Debug.unityLogger);

        static bool ShouldLog { get { return m_Logger.logEnabled; } }
        /// <summary>
        /// The component's enabled flag is the open state, not whether ActivateGO is active; this
        /// reports false before the singleton exists.
        /// </summary>
        public static bool IsOpen { get { return Singleton<Console>.IsInited && Singleton<Console>.instance.enabled; } }

        [SerializeField]
        Server cudlrServer;

        [Space]
        [SerializeField]
        TextPool textPoolPanel;
        [Space]
        [SerializeField]
        Scrollbar scrollbar;

        [SerializeField]
        Text typeText;
        [SerializeField]
        InputField inputField;

        /// <summary>
        /// OpenConsole and CloseConsole toggle this first child instead of the console's own
        /// GameObject, so the handlers subscribed in AwakeSetup keep queueing lines while the panel
        /// is hidden.
        /// </summary>
        public GameObject ActivateGO { get { return transform.GetChild(0).gameObject; } }

        /// <summary>
        /// When true, UpdateTypeText appends the cyan SPLIT bar after consoleString as a cursor.
        /// </summary>
        bool shouldDisplayTypeCursor = true;

        Color defaultTextColor;

        /// <summary>
        /// Both change handlers fill this, UpdateConsoleText drains it in arrival order, and
        /// HandleOnConsoleClear empties it.
        /// </summary>
        Queue<string> consoleEntries;
        string consoleString;
        /// <summary>
        /// Backslash in Update copies this back into the input field.
        /// </summary>
        string lastCommandString;

        const string SPLIT = "<color=cyan>|</color>";
        const string LOG_TAG = "Console";

        public Console()
        {
            m_Logger.logEnabled = false;
        }

        protected override void AwakeSetup()
        {
            base.AwakeSetup();
            Instantiate(cudlrServer, transform);

            consoleEntries = new Queue<string>();
            // Captured before any flash so ColorFlashRoutine has the colour to restore.
            defaultTextColor = typeText.color;
            SubscribeLifetimeEvents(true);

            // Disabled only after subscribing, so the console starts closed but still collects
            // output.
            enabled = false;
        }

        protected override void Destroy()
        {
            // The subscribed events are static, so without this a destroyed console would stay
            // referenced and its handlers would keep firing.
            SubscribeLifetimeEvents(false);
        }

        protected override void Enable()
        {
            if (ShouldLog) m_Logger.Log(LOG_TAG, "OnEnable");

            // Cursor and timescale calls pass this as the owner, and Disable passes the same owner
            // when relocking and resuming.
            ServiceLocator<CursorProvider>.GetService().UnlockCursor(this);
            ServiceLocator<TimescaleProvider>.GetService().Pause(this);

            OpenConsole();
        }

        protected override void Disable()
        {
            if (ShouldLog) m_Logger.Log(LOG_TAG, "OnDisable");

            CloseConsole();
            ServiceLocator<CursorProvider>.GetService().LockCursor(this);
            ServiceLocator<TimescaleProvider>.GetService().Resume(this);
        }

        private void SubscribeLifetimeEvents(bool subscribe)
        {
            if (subscribe)
            {
                CUDLR.Console.OnChange += HandleOnConsoleChangeExternally;
                CUDLR.Console.OnClear += HandleOnConsoleClear;

                OnConsoleChange += HandleOnConsoleChange;
            }
            else
            {
                CUDLR.Console.OnChange -= HandleOnConsoleChangeExternally;
                CUDLR.Console.OnClear -= HandleOnConsoleClear;

                OnConsoleChange -= HandleOnConsoleChange;
            }
        }

        /// <summary>
        /// Update only runs while the console is enabled. Escape works in two stages: if the field
        /// has text, Escape clears it; if the field is empty, Escape fills in the exit command
        /// without submitting it.
        /// </summary>
        void Update()
        {
            // Handle escape
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (inputField.text.IsNullOrEmpty() || inputField.text.Length == 0)
                {
                    inputField.text = "exit";
                    consoleString = inputField.text;
                }
                else
                {
                    inputField.text = string.Empty;
                    consoleString = string.Empty;
                }
            }
            // Set last cmd
            else if (Input.GetKeyDown(KeyCode.Backslash))
            {
                consoleString = lastCommandString;
                inputField.text = consoleString;
            }
        }

        private void ClearTypeText()
        {
            consoleString = string.Empty;
            UpdateTypeText();
        }

        private void UpdateTypeText()
        {
            // For example, a consoleString of "help" with the cursor shown becomes
            // "help<color=cyan>|</color>".
            typeText.text = shouldDisplayTypeCursor ? consoleString + SPLIT : consoleString;
        }

        private void UpdateConsoleString(string s)
        {
            consoleEntries.Enqueue(s);
        }

        private void UpdateConsoleText()
        {
            while (consoleEntries.Count > 0)
            {
                // Each queued entry becomes one pooled row through WriteLine, which adds the
                // timestamp.
                WriteLine(consoleEntries.Dequeue());
            }
        }

        #region UI Specific Methods and Handlers
        // Console is opened in Singleton class.
        public void OpenConsole()
        {
            ActivateGO.SetActive(true);
            // Writes out lines that were queued while the console was closed.
            UpdateConsoleText();

            // Selecting the input field lets keystrokes go straight into it.
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(inputField.gameObject);

            OnEnterConsoleGlobal.Fire(this, System.EventArgs.Empty);
        }

        public void CloseConsole()
        {
            ActivateGO.SetActive(false);

            OnExitConsoleGlobal.Fire(this, System.EventArgs.Empty);
        }

        public static void ToggleConsole()
        {
            // Only flips enabled; Enable and Disable do the opening and closing.
            Singleton<Console>.instance.enabled = !Singleton<Console>.instance.enabled;
        }

        /// <summary>
        /// The line Escape types. Closes the console; the game's Console state then sees it closed
        /// and pops itself.
        /// </summary>
        [Command("exit", "close the console")]
        public static void Exit()
        {
            if (IsOpen) ToggleConsole();
        }

        private void HandleOnConsoleChange(object sender, EventArgs<string> e)
        {
            UpdateConsoleString(e.Value);
            // While closed, the line waits in the queue until OpenConsole flushes it.
            if (enabled) UpdateConsoleText();
        }

        private void HandleOnConsoleChangeExternally(string s)
        {
            UpdateConsoleString(s);
            if (enabled) UpdateConsoleText();
        }

        private void HandleOnConsoleClear(object sender, System.EventArgs e)
        {
            // Both pending and already shown rows are dropped, so a clear also discards output
            // queued while closed.
            consoleEntries.Clear();
            textPoolPanel.DeactivateAllPoolables();
        }

        // Input field End Edit event
        public void OnSubmit()
        {
            consoleString = inputField.text;
            CUDLR.Console.Run(consoleString);
            lastCommandString = consoleString;
            // Running "exit" closes the console inside Run, so the panel is inactive by now and
            // the flash and scroll are skipped.
            if (ActivateGO.activeInHierarchy)
            {
                StartCoroutine(SubmitRoutine());
            }
        }

        IEnumerator SubmitRoutine()
        {
            // The flash is started without waiting on it, so it runs alongside the scroll.
            StartCoroutine(ColorFlashRoutine(Color.green));
            yield return StartCoroutine(ScrollDownRoutine());
        }

        IEnumerator ColorFlashRoutine(Color c)
        {
            typeText.color = c;
            // The submit colour lasts exactly one frame.
            yield return null;
            typeText.color = defaultTextColor;
        }

        IEnumerator ScrollDownRoutine()
        {
            if (!scrollbar) yield break;

            while (scrollbar.value > 0f)
            {
                // Uses unscaled time because time is paused while the console is open. At 5 units
                // per second, a bar at value 1 reaches 0 in about 0.2 seconds.
                scrollbar.value -= 5f * Time.unscaledDeltaTime;
                yield return null;
            }
            // The last step usually overshoots below zero, so the value is snapped to exactly 0.
            scrollbar.value = 0f;
        }

        Text GenerateTextObject(string content)
        {
            Text t = textPoolPanel.GetPooledComponent(0);
            // When the pool hands back no component, the line is silently dropped.
            if (!t) return null;
            t.text = content;
            // Passing false keeps the row's local layout rather than its world position under the
            // panel.
            t.transform.SetParent(textPoolPanel.transform, false);
            t.transform.localScale = Vector3.one;
            t.gameObject.SetActive(true);
            return t;
        }

        public void WriteLine(string content, params object[] args)
        {
            // The arguments are formatted first, for example ("{0} hp", 5) becomes "5 hp", and
            // then the timestamp overload runs.
            WriteLine(string.Format(content, args));
        }

        public void WriteLine(string content)
        {
            // Each row is a bullet, then the local short time in italics inside angle brackets,
            // then the content.
            GenerateTextObject(
                string.Format("•<<i>{0}</i>> {1}", System.DateTime.Now.ToShortTimeString(), content));
        }
        #endregion
    }
}
