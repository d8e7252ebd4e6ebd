/*
 * The pause menu is driven by this component's own enabled flag. Awake subscribes to global events
 * and starts the menu closed; menu-toggle events flip the flag, while game-over and stage-complete
 * events can only close it. Enabling refreshes the status texts, queues a pause event, pauses the
 * music and shows a panel, and disabling undoes each of these and returns to the normal submenu.
 * Player labels are rebuilt whenever input devices are reset, assigned or unassigned, and buttons
 * call the public methods to switch submenus, resume or leave for the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Briralio
{
    public class UIPauseMenu : MonoBehaviour
    {
        /// <summary>
        /// Shown in OnEnable and hidden in OnDisable, so its active state follows this component's
        /// enabled flag.
        /// </summary>
        [Header("Must not be this GameObject!")]
        [SerializeField]
        private GameObject activateGO;
        [Space]
        [SerializeField]
        private GameObject normalMenuGO;
        [SerializeField]
        private GameObject quitConfirmGO;
        [SerializeField]
        private GameObject helpGO;
        [SerializeField]
        private GameObject settingsGO;
        [Space]
        [SerializeField]
        private Text continuesText;
        [SerializeField]
        private Text stageText;
        [SerializeField]
        private Text gameModeText;
        [Space]
        [SerializeField]
        private Text[] playerTexts;

        /// <summary>
        /// Listeners are added here rather than in OnEnable so they stay subscribed while the menu
        /// is closed, which is what lets a MenuToggleEvent reopen it.
        /// </summary>
        private void Awake()
        {
            EventManager.AddGlobalListener<GameOverEvent>(HandleOnGameOver);
            EventManager.AddGlobalListener<StageCompleteEvent>(HandleStageClear);
            EventManager.AddGlobalListener<MenuToggleEvent>(HandleOnMenuToggle);
            EventManager.AddGlobalListener<ResetInputDevicesEvent>(HandleOnResetInputDevices);
            EventManager.AddGlobalListener<AssignInputDeviceEvent>(HandleOnAssignInputDevices);
            EventManager.AddGlobalListener<UnassignInputDeviceEvent>(HandleOnUnassignInputDevices);
            // Disabling in Awake keeps OnEnable from running at load, so no pause event is queued
            // and the music is not paused when the scene starts.
            enabled = false;
        }

        /// <summary>
        /// Removes the same six handlers added in Awake, so the static event manager no longer
        /// calls into this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.RemoveGlobalListener<GameOverEvent>(HandleOnGameOver);
            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleStageClear);
            EventManager.RemoveGlobalListener<MenuToggleEvent>(HandleOnMenuToggle);
            EventManager.RemoveGlobalListener<ResetInputDevicesEvent>(HandleOnResetInputDevices);
            EventManager.RemoveGlobalListener<AssignInputDeviceEvent>(HandleOnAssignInputDevices);
            EventManager.RemoveGlobalListener<UnassignInputDeviceEvent>(HandleOnUnassignInputDevices);
        }

        /// <summary>
        /// Only closes the menu. An already closed menu is left closed rather than toggled open.
        /// </summary>
        private void HandleOnGameOver(GameOverEvent e)
        {
            if (enabled)
            {
                ToggleEnabled();
            }
        }

        /// <summary>
        /// Flips the flag either way, so the same event both opens and closes the menu.
        /// </summary>
        private void HandleOnMenuToggle(GameEvent e)
        {
            ToggleEnabled();
        }

        private void HandleOnResetInputDevices(GameEvent e)
        {
            UpdateTexts();
        }

        private void HandleOnAssignInputDevices(GameEvent e)
        {
            UpdateTexts();
        }

        private void HandleOnUnassignInputDevices(GameEvent e)
        {
            UpdateTexts();
        }

        private void HandleStageClear(StageCompleteEvent e)
        {
            if (enabled)
            {
                ToggleEnabled();
            }
        }

        private void OnEnable()
        {
            UpdateTexts();

            EventManager.QueueGlobalEvent(new PauseEvent(this, 0f));
            ServiceLocator<MusicProvider>.GetService().PauseMusic();

            // Enables GO for animation purposes.
            activateGO.SetActive(true);
        }

        /// <summary>
        /// Unity also calls this when the object is destroyed, so the resume event and the music
        /// resume fire then too.
        /// </summary>
        private void OnDisable()
        {
            // Disables GO for animation purposes.
            activateGO.SetActive(false);

            EventManager.QueueGlobalEvent(new ResumeEvent(this, 0f));
            ServiceLocator<MusicProvider>.GetService().ResumeMusic();

            // Resets the submenu so the next opening starts on the normal menu rather than on
            // help, settings or quit.
            EnterNormalMenu();
        }

        private void UpdateTexts()
        {
            // Stage
            continuesText.text = string.Format("Continues x{0}", PlayerManager.Continues);
            stageText.text = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            // GameMode
            switch (m_GameMode)
            {
                // For these three modes the label is hidden. Nothing here turns it back on, so it
                // stays hidden for this object's lifetime even though its text is still set below.
                case GameMode.Duel:
                case GameMode.Demo:
                case GameMode.Onslaught:
                    gameModeText.enabled = false;
                    break;
                default:
                    break;
            }
            gameModeText.text = m_GameMode.GetLocalizedText();

            // Player info
            for (int i = 0; i < playerTexts.Length; i++)
            {
                // The slot index is matched against player ids. For example, with two texts and
                // only a player of id 1, text 0 reads "P1" with an empty second line, and text 1
                // reads "P2" with that player's device name.
                PlayerInfo info = GetPlayerInfoOfID(i);

                if (info == null)
                {
                    playerTexts[i].text = string.Format(
                        "<b>P{0}</b>\n",
                        (i+1).ToString());
                }
                else
                {
                    playerTexts[i].text = string.Format(
                        "<b>P{0}</b>\n<i>{1}</i>",
                        (i+1).ToString(),
                        info.inputDevice.Name);
                }
            }
        }

        /// <summary>
        /// Searches linearly through the first LocalPlayerCount entries of Players and returns the
        /// first one whose id matches, or null if none does.
        /// </summary>
        private PlayerInfo GetPlayerInfoOfID(int id)
        {
            for (int i = 0; i < PlayerManager.LocalPlayerCount; i++)
            {
                if (id == PlayerManager.Players[i].id)
                {
                    return PlayerManager.Players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Closes the pause menu and resumes the game.
        /// </summary>
        public void Resume()
        {
            // Clearing the flag triggers OnDisable, which queues the resume event and restores the
            // music.
            enabled = false;
        }

        /// <summary>
        /// Current game mode.
        /// </summary>
        private GameMode m_GameMode
        {
            get { return GameManager.m_GameMode; }
        }

        /// <summary>
        /// Which submenu is being viewed.
        /// </summary>
        private enum MenuType
        {
            Normal,
            Help,
            Settings,
            Quit
        }

        /// <summary>
        /// Manages menu switching.
        /// </summary>
        /// <param name="type">Menu to switch to.</param>
        private void SwapMenuType(MenuType type)
        {
            // Exactly one of the four panels ends up active for any MenuType value.
            helpGO.SetActive(type == MenuType.Help);
            settingsGO.SetActive(type == MenuType.Settings);
            normalMenuGO.SetActive(type == MenuType.Normal);
            quitConfirmGO.SetActive(type == MenuType.Quit);
        }

        /// <summary>
        /// Public member for GameObject's activation event.
        /// Makes sure to start at proper menu.
        /// </summary>
        public void EnterNormalMenu()
        {
            SwapMenuType(MenuType.Normal);
        }

        /// <summary>
        /// Public member for "Return To Home" button.
        /// </summary>
        public void EnterQuitConfirmation()
        {
            SwapMenuType(MenuType.Quit);
        }

        /// <summary>
        /// Public member for "Help" button.
        /// </summary>
        public void EnterHelp()
        {
            SwapMenuType(MenuType.Help);
        }

        /// <summary>
        /// Public member for "Settings" button.
        /// </summary>
        public void EnterSettings()
        {
            SwapMenuType(MenuType.Settings);
        }

        /// <summary>
        /// Public member for "Return to Title Screen" button.
        /// </summary>
        public void ReturnToTitleScreen()
        {
            // This method does not clear the enabled flag, so OnDisable's resume does not run
            // here. The resume event is queued explicitly, between the abort and the scene-change
            // request.
            EventManager.QueueGlobalEvent(new GameAbortedEvent(this, 0f));
            EventManager.QueueGlobalEvent(new ResumeEvent(this, 0f));
            EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.Title, 0f));
        }

        public void ResetInputDevices()
        {
            // This component listens for the same event, so UpdateTexts runs when the event is
            // delivered. Resume then closes the menu.
            EventManager.QueueGlobalEvent(new ResetInputDevicesEvent(this, 0f));
            Resume();
        }

        /// <summary>
        /// Toggles this MonoBehaviour's enabled state.
        /// </summary>
        private void ToggleEnabled()
        {
            // Flipping the flag makes Unity call OnEnable or OnDisable, which do all of the pause
            // and resume work.
            enabled = !enabled;
        }
    }
}
