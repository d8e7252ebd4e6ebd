/*
 * Runs the character-select menu for up to two local players. Each frame, Update animates the slot
 * arrows, then runs one of two modes: join, ready and countdown handling, or a leave-confirmation
 * mode that is entered only while nobody has joined. A join claims an empty PlayerSetup slot,
 * registers a PlayerInfo with the PlayerProvider service and binds the slot's input handler to the
 * device. That handler's confirm, cancel, left and right events then ready a player, unready or
 * remove them, or cycle the shown character. When every joined player is ready, a countdown runs
 * and BeginGame queues the scene change for the current mode and stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Briralio;

using InControl;

using Object = UnityEngine.Object;

namespace Briralio
{
  /// <summary>
  /// Awake only logs when playerSetups does not hold exactly MAX_PLAYERS entries, so every index
  /// loop below runs over whatever array the scene supplies.
  /// </summary>
  public class UIPlayerSelect_MenuScene : MonoBehaviour
  {
    [Space, SerializeField]
    Text modeText;
    [Space, SerializeField]
    PlayerSetup[] playerSetups;
    [Space, SerializeField]
    Text exitText;
    [SerializeField]
    Text countdownText;

    [Space, SerializeField]
    Player[] playerPrefabs;

    /// <summary>
    /// Starts as Normal, the first enum member, so a fresh scene begins in join/ready handling.
    /// </summary>
    PlayerSelectState state;
    static readonly Color selectedColor = Color.green;

    /// <summary>
    /// Seconds of unscaled time during which a slot ignores confirm and cancel after a change. The
    /// same value is also the animator crossfade time and the ping-pong range of the arrow scale.
    /// </summary>
    const float INPUT_DELAY = 0.1f;

    /// <summary>
    /// Starts at -1 so the first whole second shown by the countdown always differs from it and
    /// triggers the first tick.
    /// </summary>
    int lastCountdownValue = -1;
    /// <summary>
    /// Counts down in unscaled seconds from COUNTDOWN, and is reset to it whenever not all joined
    /// players are ready.
    /// </summary>
    float countdownTime = COUNTDOWN;

    /// <summary>
    /// Used as the PingPong length for the flashing text colour. For example, at unscaledTime 1.5,
    /// PingPong(1.5, 1) gives 0.5, which is halfway between white and the highlight.
    /// </summary>
    const float LEAVE_WINDOW = 1f;
    const float ITWEEN_COUNTDOWN_DURATION = 0.5f;
    const float ITWEEN_DURATION = 0.5f;

    const float ITWEEN_BOUNCE = 1.1f;

    /// <summary>
    /// Holds devices whose player was just removed. JoinCheck skips a device only when its entry is
    /// true, while the any-device exit and join checks skip every device that has an entry at all.
    /// Update clears the lookup at the end of each Normal frame.
    /// </summary>
    Dictionary<InputDevice, bool> ignoreJoinLookup = new Dictionary<InputDevice, bool>();

    /// <summary>
    /// Holds the input handler objects that sent confirm events, not slot indices. ReadyCheck
    /// compares its count with LocalPlayerCount.
    /// </summary>
    HashSet<object> readyPlayers = new HashSet<object>();

    private const string ARCADE_P1 = "Arcade P1";
    private const string ARCADE_P2 = "Arcade P2";

    const string SPEED_SUFFIX = " m/s";

    const int COUNTDOWN = 3;

    const string DESKTOP = "Desktop";

    const int MAX_PLAYERS = 2;

    private static readonly string[] QUOTES = new string[]
    {
      "\"Balance is Key\"",
      "\"Size matters\"",
      "\"Fire and fury!\"",
    };

    /// <summary>
    /// A stage value missing from this table or the duel table makes BeginGame fall back to the
    /// mode's base scene.
    /// </summary>
    private static Dictionary<OnslaughtStageType, SceneID> onslaughtSceneIDLookup = new Dictionary<OnslaughtStageType, SceneID> 
    {
      { OnslaughtStageType.Tavern, SceneID.Onslaught },
      { OnslaughtStageType.Ship, SceneID.Onslaught_Ship },
      { OnslaughtStageType.Jungle, SceneID.Onslaught_Forest },
    };

    private static Dictionary<DuelStageType, SceneID> duelSceneIDLookup = new Dictionary<DuelStageType, SceneID> 
    {
      { DuelStageType.Throneroom, SceneID.Duel },
      { DuelStageType.Ship, SceneID.Duel_Ship },
      { DuelStageType.Grassland, SceneID.Duel_Grass },
      { DuelStageType.Cliffs, SceneID.Duel_Cliffs },
    };

    private GameMode m_GameMode { get { return GameManager.m_GameMode; } }

    private int LocalPlayerCount { get { return PlayerManager.LocalPlayerCount; } }

    public HashSet<object> ReadyPlayers { get { return readyPlayers; } }

    public PlayerSetup[] PlayerSetups { get { return playerSetups; } }

    private InputDevice DesktopInputDevice { get { return PlayerManager.DesktopInputDevice; } }

    void Awake()
    {
      if (playerSetups.Length != MAX_PLAYERS)
      {
        Debug.LogError("Player setup array length differs from max player count!", this);
      }
    }
    /// <summary>
    /// Event subscription comes before the slots are initialised. The cursor unlock, made with this
    /// as owner, is matched by the LockCursor call in OnDestroy.
    /// </summary>
    void Start()
    {
      modeText.text = m_GameMode.GetLocalizedText();

      SubscribeEvents(true);

      for (int i = 0; i < playerSetups.Length; i++)
      {
        InitPlayerDisplay(i);
      }

      ServiceLocator<CursorProvider>.GetService().UnlockCursor(this);
    }
    void OnDestroy()
    {
      ServiceLocator<CursorProvider>.GetService().LockCursor(this);
      SubscribeEvents(false);
    }
    /// <summary>
    /// Called with true from Start and with false from OnDestroy, so each += on the device-detached
    /// event and on every slot's handler events has a matching -=.
    /// </summary>
    void SubscribeEvents(bool value)
    {
      if (value)
      {
        InControl.InputManager.OnDeviceDetached += OnDeviceDetached;
      }
      else
      {
        InControl.InputManager.OnDeviceDetached -= OnDeviceDetached;
      }

      for (int i = 0; i < playerSetups.Length; i++)
      {
        SubscribeInputHandlerEvents(playerSetups[i].inputHandler, value);
      }
    }
    /// <summary>
    /// Unity's bool conversion treats a missing or destroyed handler as false, so such a slot is
    /// skipped rather than subscribed.
    /// </summary>
    void SubscribeInputHandlerEvents(InputHandler inputHandler, bool value)
    {
      if (!inputHandler)
      {
        return;
      }

      if (value)
      {
        inputHandler.OnConfirm += HandleOnConfirm;
        inputHandler.OnCancel += HandleOnCancel;
        inputHandler.OnLeft += HandleOnDecrement;
        inputHandler.OnRight += HandleOnIncrement;
      }
      else
      {
        inputHandler.OnConfirm -= HandleOnConfirm;
        inputHandler.OnCancel -= HandleOnCancel;
        inputHandler.OnLeft -= HandleOnDecrement;
        inputHandler.OnRight -= HandleOnIncrement;
      }
    }

    enum PlayerSelectState
    {
      Normal,
      LeaveQuery,
    }

    /// <summary>
    /// Arrows animate on unscaled time even when the game is paused. All join, ready and leave
    /// handling stops while timeScale is zero or below.
    /// </summary>
    public void Update()
    {
      AnimateArrows(Time.unscaledDeltaTime);

      if (Time.timeScale <= 0f)
      {
        return;
      }

      switch (state)
      {
      case PlayerSelectState.Normal:
        // Exit is only offered while nobody has joined. The return skips this frame's join and
        // ready checks, and LeaveQuery takes over on the next frame.
        if (LocalPlayerCount == 0)
        {
          if (ExitButtonWasPressedOnAnyDevice() || ExitButtonWasPressedOnDesktop())
          {
            state = PlayerSelectState.LeaveQuery;
            return;
          }
        }

        exitText.enabled = false;

        RevealBriralio(Time.deltaTime);

        if (LocalPlayerCount < MAX_PLAYERS)
        {
          // Empty slots flash between white and yellow while there is still room to join. Claimed
          // slots keep the colours set by SetState.
          Color colorToSet = Color.Lerp(Color.white, Color.yellow, Mathf.PingPong(Time.unscaledTime, LEAVE_WINDOW));

          for (int i = 0; i < playerSetups.Length; i++)
          {
            if (playerSetups[i].playerId >= 0)
            {
              continue;
            }

            playerSetups[i].UpdateDeviceText(colorToSet);
          }

          // Arcade mode joins through number keys into fixed slots. Otherwise any keyboard, mouse
          // or controller press can claim the first empty slot.
          if (!InputManager.IsInArcade)
          {
            JoinCheck();
          }
          else
          {
            JoinCheck_Arcade();
          }
        }

        // Runs even when every slot is full, which is the usual case in which the countdown
        // starts.
        ReadyCheck();

        // Clearing after the join check means a device marked by RemovePlayer is skipped for at
        // most one join pass.
        ClearJoinIgnores();

        break;

      case PlayerSelectState.LeaveQuery:
        {
          Color colorToSet = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.unscaledTime, LEAVE_WINDOW));

          for (int i = 0; i < playerSetups.Length; i++)
          {
            if (playerSetups[i].playerId >= 0)
            {
              continue;
            }

            playerSetups[i].UpdateDeviceText(colorToSet);
          }

          // exitText is still off from the last Normal frame on the first LeaveQuery frame, so
          // that frame only shows the prompt. Exit or join presses are read from the next frame
          // on.
          if (exitText.enabled)
          {
            if (ExitButtonWasPressedOnDesktop() || ExitButtonWasPressedOnAnyDevice())
            {
              ReturnToTitleScreen();
              return;
            }
            // A join press cancels leaving. The next Normal frame hides exitText again.
            if (JoinButtonWasPressedOnDesktop() || JoinButtonWasPressedOnAnyDevice())
            {
              state = PlayerSelectState.Normal;
              return;
            }
          }
          exitText.enabled = true;
          break;
        }
      }
    }

    void ClearJoinIgnores()
    {
      ignoreJoinLookup.Clear();
    }
    void AnimateArrows(float deltaTime)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        playerSetups[i].LerpArrowScale(deltaTime);
      }
    }
    void RevealBriralio(float deltaTime)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        playerSetups[i].UpdatePlayerImagePos();
      }
    }
    /// <summary>
    /// Changes only visuals. The slot's playerId and state are left for SetState and the callers to
    /// manage.
    /// </summary>
    void ResetPlayerDisplay(int i)
    {
      playerSetups[i].UpdateDeviceText(GetIdleString(i), Color.white);
      playerSetups[i].leftArrow.enabled = false;
      playerSetups[i].rightArrow.enabled = false;

      playerSetups[i].playerChoiceDisplay.enabled = false;

      playerSetups[i].playerChoiceInfoValuesText.enabled = false;
      playerSetups[i].playerChoiceInfoLabelsText.enabled = false;
      playerSetups[i].playerChoiceNameText.enabled = false;
      playerSetups[i].playerChoiceQuoteText.enabled = false;
    }
    string GetIdleString(int id)
    {
      return "\nWaiting for input...";
    }
    /// <summary>
    /// Init records the arrow colour and image position that LerpArrowScale and
    /// UpdatePlayerImagePos later return to, so it must run after the display reset and before
    /// those animations matter.
    /// </summary>
    void InitPlayerDisplay(int i)
    {
      ResetPlayerDisplay(i);

      PlayerSetups[i].Init();
    }
    /// <summary>
    /// Key 1 always claims slot and id 0, and key 2 claims slot and id 1. Each join builds a new
    /// named InputDevice, and IsPlayerIDInUse stops a second claim of the same id.
    /// </summary>
    void JoinCheck_Arcade()
    {
      if (!IsPlayerIDInUse(0))
      {
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
          CreateArcadePlayer(0, new InputDevice(ARCADE_P1));
        }
      }

      if (!IsPlayerIDInUse(1))
      {
        if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
          CreateArcadePlayer(1, new InputDevice(ARCADE_P2));
        }
      }
    }
    /// <summary>
    /// The desktop (keyboard and mouse) is checked first, and a desktop join returns at once. At
    /// most one join comes from the desktop path in a frame, while several controllers can join in
    /// the same pass.
    /// </summary>
    void JoinCheck()
    {
      bool ignoreResult;
      if (!ignoreJoinLookup.TryGetValue(DesktopInputDevice, out ignoreResult) || !ignoreResult)
      {
        if (JoinButtonWasPressedOnDesktop())
        {
          if (!IsPlayerUsingDevice(DesktopInputDevice))
          {
            // In the shown calls the id passed is the first empty slot index, so player id and
            // slot index are equal.
            CreatePlayer(GetEmptyPlayerSetupIndex(), DesktopInputDevice);
            return;
          }
        }
      }


      var devices = InControl.InputManager.Devices;

      for (int i = devices.Count - 1; i >= 0; i--)
      {
        if (ignoreJoinLookup.TryGetValue(devices[i], out ignoreResult) && ignoreResult)
        {
          continue;
        }

        // GetEmptyPlayerSetupIndex falls back to 0 when no slot is empty. A claimed slot at the
        // returned index therefore means the slots are full, and scanning stops.
        if (playerSetups[GetEmptyPlayerSetupIndex()].playerId >= 0)
        {
          return;
        }

        if (JoinButtonWasPressedOnDevice(devices[i]))
        {
          if (!IsPlayerUsingDevice(devices[i]))
          {
            CreatePlayer(GetEmptyPlayerSetupIndex(), devices[i]);
          }
        }
      }
    }
    /// <summary>
    /// Walks devices in order. Device i creates a new player once i reaches LocalPlayerCount, and
    /// otherwise is rebound to existing player i. The result is always true.
    /// </summary>
    bool JoinCheck_Switch()
    {
      var devices = InControl.InputManager.Devices;

      for (int i = 0; i < devices.Count; i++)
      {
        if (LocalPlayerCount <= i)
        {
          CreatePlayer(GetEmptyPlayerSetupIndex(), devices[i]);
        }
        else
        {
          ServiceLocator<PlayerProvider>.GetService().Players[i].UpdateInputDevice(devices[i]);
        }
      }

      return true;
    }
    /// <summary>
    /// Duel needs at least two joined players and other modes at least one, with all of them ready.
    /// For example, after 0.02 s the time is 2.98 and its ceiling 3 differs from -1, so "3" ticks.
    /// At 2.0 the ceiling becomes 2 and "2" ticks.
    /// </summary>
    void ReadyCheck()
    {
      GameMode currentGameMode = m_GameMode;
      switch (currentGameMode)
      {
      case GameMode.Duel:
        if (LocalPlayerCount > 1 && readyPlayers.Count == LocalPlayerCount)
        {
          countdownText.enabled = true;

          countdownTime -= Time.unscaledDeltaTime;

          if (countdownTime <= 0f)
          {
            BeginGame();
            // Disabling the component stops Update, so BeginGame is queued only once for this
            // countdown.
            enabled = false;
            return;
          }
        }
        else
        {
          countdownText.enabled = false;
          // Any unready, leave or missing player restarts the full countdown instead of pausing
          // it.
          countdownTime = COUNTDOWN;
        }
        break;

      default:
        if (LocalPlayerCount > 0 && readyPlayers.Count == LocalPlayerCount)
        {
          countdownText.enabled = true;

          countdownTime -= Time.unscaledDeltaTime;

          if (countdownTime <= 0f)
          {
            BeginGame();
            enabled = false;
            return;
          }
        }
        else
        {
          countdownText.enabled = false;
          countdownTime = COUNTDOWN;
        }
        break;
      }

      // if countdown was updated
      if (countdownText.enabled && lastCountdownValue != Mathf.CeilToInt(countdownTime))
      {
        // The sound, text and punch animation run only when the ceiling changes, so once per whole
        // second rather than every frame.
        lastCountdownValue = Mathf.CeilToInt(countdownTime);
        // Play sound
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.CountdownTick);
        // Change text
        countdownText.text = "" + lastCountdownValue;
        // Animation
        AnimateCountdownText();
      }
    }
    /// <summary>
    /// Stopping the running tween and restoring scale 1 first keeps successive punches from
    /// stacking on a half-finished one.
    /// </summary>
    void AnimateCountdownText()
    {
      iTween.Stop(countdownText.gameObject);
      countdownText.transform.localScale = Vector3.one;
      iTween.PunchScale(countdownText.gameObject, Vector3.one * ITWEEN_BOUNCE, ITWEEN_COUNTDOWN_DURATION);
    }
    /// <summary>
    /// The input delay comes first, so HandleOnConfirm and HandleOnCancel ignore this slot for
    /// INPUT_DELAY seconds. CreatePlayerInfo must run before UpdatePlayerDisplay, which reads that
    /// info back by id.
    /// </summary>
    void CreatePlayer(int id, InputDevice inputDevice)
    {
      SetInputDelay(id);

      PlaySound_PlayerJoin();

      int index = GetEmptyPlayerSetupIndex();

      playerSetups[index].playerId = id;

      SetPlayerIdle(index);

      ServiceLocator<PlayerProvider>.GetService().CreatePlayerInfo(id, 0, inputDevice);

      UpdatePlayerDisplay(playerSetups[id].playerId, id);

      playerSetups[index].playerChoiceDisplay.enabled = true;

      playerSetups[index].inputHandler.SetInputDevice(inputDevice);

      playerSetups[index].leftArrow.enabled = true;
      playerSetups[index].rightArrow.enabled = true;

      // For example, id 0 on a device named Desktop shows "Player 1" with "Desktop" on the next
      // line.
      playerSetups[index].UpdateDeviceText(string.Format("Player {0}\n{1}", (id + 1).ToString(), inputDevice.Name), Color.white);

      UpdatePlayerSetupDisplay(id);
    }
    /// <summary>
    /// Follows the same sequence as CreatePlayer, but the slot is fixed to the id and the handler
    /// is bound through SetArcadeInputDevice together with the id.
    /// </summary>
    void CreateArcadePlayer(int id, InputDevice inputDevice)
    {
      SetInputDelay(id);

      PlaySound_PlayerJoin();

      int index = id;

      playerSetups[index].playerId = id;

      SetPlayerIdle(index);

      ServiceLocator<PlayerProvider>.GetService().CreatePlayerInfo(id, 0, inputDevice);

      UpdatePlayerDisplay(playerSetups[id].playerId, id);

      playerSetups[index].playerChoiceDisplay.enabled = true;

      playerSetups[index].inputHandler.SetArcadeInputDevice(inputDevice, id);

      playerSetups[index].leftArrow.enabled = true;
      playerSetups[index].rightArrow.enabled = true;

      playerSetups[index].UpdateDeviceText(string.Format("Player {0}\n{1}", (id + 1).ToString(), inputDevice.Name), Color.white);
    }
    /// <summary>
    /// The device is marked in ignoreJoinLookup first, so the press that removed the player is not
    /// taken as a new join before Update clears the lookup.
    /// </summary>
    void RemovePlayer(int id, InputDevice inputDevice)
    {
      if (!ignoreJoinLookup.ContainsKey(inputDevice))
      {
        ignoreJoinLookup.Add(inputDevice, true);
      }
      else
      {
        ignoreJoinLookup[inputDevice] = true;
      }

      SetInputDelay(id);

      PlaySound_PlayerDeselect();

      // The Empty state sets playerId back to -1 and unbinds the handler's device, which frees the
      // slot for GetEmptyPlayerSetupIndex.
      playerSetups[id].SetState(PlayerSetup.PlayerSetupState.Empty);

      ServiceLocator<PlayerProvider>.GetService().RemovePlayer(id);

      ResetPlayerDisplay(id);

      UpdatePlayerSetupDisplay(id);
    }
    /// <summary>
    /// Redraws the idle text on every other empty slot. The slot passed in has already been handled
    /// by the caller.
    /// </summary>
    void UpdatePlayerSetupDisplay(int id)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        if (id == i)
        {
          continue;
        }

        switch (playerSetups[i].state)
        {
        case PlayerSetup.PlayerSetupState.Empty:
          ResetPlayerDisplay(i);
          continue;
        }
      }
    }

    void OnDeviceDetached(InputDevice inputDevice)
    {
      // Every slot is walked from the highest index down, since a remaining player may sit in a
      // slot above LocalPlayerCount. The slot index is also used as the player index here.
      for (int i = playerSetups.Length - 1; i >= 0; i--)
      {
        if (inputDevice == playerSetups[i].inputHandler.Device)
        {
          // Remove returns true only for a ready handler. Such a player is first returned to Idle
          // and then emptied by RemovePlayer.
          if (readyPlayers.Remove(playerSetups[i].inputHandler))
          {
            // Play sound
            PlaySound_PlayerDeselect();

            // Update setup state
            SetPlayerIdle(i);
          }

          RemovePlayer(i, inputDevice);
        }
      }
    }
    /// <summary>
    /// The sender is matched with Equals against the handler of each claimed slot. HashSet.Add
    /// returns false for a handler that is already ready, so a repeated confirm does not replay the
    /// ready sound or state.
    /// </summary>
    void HandleOnConfirm(object sender, EventArgs e)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        if (playerSetups[i].playerId < 0)
        {
          continue;
        }

        if (!sender.Equals(playerSetups[i].inputHandler))
        {
          continue;
        }

        if (!playerSetups[i].IsReadyForInput())
        {
          continue;
        }

        if (readyPlayers.Add(sender))
        {
          SetPlayerReady(i);
        }
      }
    }
    /// <summary>
    /// Slots are walked from the highest index down. A ready player's first cancel only unreadies
    /// them. A later cancel, once the input delay has passed, removes them from their slot.
    /// </summary>
    void HandleOnCancel(object sender, EventArgs e)
    {
      if (state != PlayerSelectState.Normal)
      {
        return;
      }

      for (int i = playerSetups.Length - 1; i >= 0; i--)
      {
        if (!sender.Equals(playerSetups[i].inputHandler))
        {
          continue;
        }

        if (!playerSetups[i].IsReadyForInput())
        {
          continue;
        }

        // The delay is set before either branch, so a second cancel within INPUT_DELAY seconds
        // cannot unready and remove in one quick double press.
        SetInputDelay(i);

        // Unready or Deselect
        if (readyPlayers.Remove(sender))
        {
          // Play sound
          PlaySound_PlayerDeselect();

          // Update setup state
          SetPlayerIdle(i);
        }
        else if (playerSetups[i].playerId >= 0)
        {
          RemovePlayer(i, playerSetups[i].inputHandler.Device);
        }
      }
    }
    /// <summary>
    /// Ready players cannot change character. The first matching slot handles the event, and break
    /// stops the scan there.
    /// </summary>
    void HandleOnDecrement(object sender, EventArgs e)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        if (playerSetups[i].playerId < 0)
        {
          continue;
        }

        if (!readyPlayers.Contains(sender) && sender.Equals(playerSetups[i].inputHandler))
        {
          // Play sound
          PlaySound_PlayerNavigate();

          // Moves the choice down by one in the PlayerProvider. The display is then redrawn from
          // the stored choice id rather than computed here.
          ServiceLocator<PlayerProvider>.GetService().IncrementPlayerChoiceId(playerSetups[i].playerId, -1f);

          // Restarting the change time makes UpdatePlayerImagePos raise the portrait again from
          // one unit below its rest position.
          playerSetups[i].UpdateChangeTime();

          playerSetups[i].BounceLeftArrow();

          UpdatePlayerDisplay(playerSetups[i].playerId, i);
          break;
        }
      }
    }
    void HandleOnIncrement(object sender, EventArgs e)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        if (playerSetups[i].playerId < 0)
        {
          continue;
        }

        if (!readyPlayers.Contains(sender) && sender.Equals(playerSetups[i].inputHandler))
        {
          // Play sound
          PlaySound_PlayerNavigate();

          // Same flow as the decrement handler, but with +1 and the right arrow bounced.
          ServiceLocator<PlayerProvider>.GetService().IncrementPlayerChoiceId(playerSetups[i].playerId, 1f);

          playerSetups[i].UpdateChangeTime();

          playerSetups[i].BounceRightArrow();

          UpdatePlayerDisplay(playerSetups[i].playerId, i);
          break;
        }
      }
    }

    void SetPlayerReady(int i)
    {
      SetInputDelay(i);

      PlaySound_PlayerSelect();

      playerSetups[i].SetState(PlayerSetup.PlayerSetupState.Ready);
    }
    void SetPlayerIdle(int i)
    {
      playerSetups[i].SetState(PlayerSetup.PlayerSetupState.Idle);
    }
    /// <summary>
    /// Stores an absolute deadline in unscaled time. For example, at 12.0 s with the default
    /// duration the slot accepts input again after 12.1 s.
    /// </summary>
    void SetInputDelay(int id, float duration = INPUT_DELAY)
    {
      playerSetups[id].inputDelayTimer = Time.unscaledTime + duration;
    }

    /// <summary>
    /// i is a player id used to look up PlayerInfo, and displayIndex is the slot drawn into. With
    /// no info the slot's display is left as it was.
    /// </summary>
    void UpdatePlayerDisplay(int i, int displayIndex)
    {
      PlayerInfo playerInfo = ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfID(i);

      if (playerInfo == null)
      {
        return;
      }

      int id = playerInfo.playerChoiceId;

      var character = playerPrefabs[id];

      Sprite s = character.GetComponentInChildren<SpriteRenderer>().sprite;
      playerSetups[displayIndex].playerChoiceDisplay.sprite = s;

      // The choice id is shifted by one to reach the matching EntityType, so choice 0 maps to
      // EntityType value 1.
      EntityType entityType = (EntityType)(id + 1);

      switch (entityType)
      {
      case EntityType.Grey:
      case EntityType.Red:
      case EntityType.Chuckles:
        playerSetups[displayIndex].scale = 0.8f;
        break;
      default:
        playerSetups[displayIndex].scale = 1f;
        break;
      }

      playerSetups[displayIndex].UpdateScale();

      var anim = playerSetups[displayIndex]._animator;
      // The animator crossfades to a state named exactly like the EntityType member.
      anim.CrossFade(entityType.ToString(), INPUT_DELAY);

      playerSetups[displayIndex].playerChoiceNameText.text = character.PlayerName;
      playerSetups[displayIndex].playerChoiceNameText.enabled = true;

      // Labels and values are built line by line in the same order, so the two texts line up row
      // for row.
      playerSetups[displayIndex].playerChoiceInfoLabelsText.text = "Health\nPower\nSpeed\nSpecial";
      playerSetups[displayIndex].playerChoiceInfoLabelsText.enabled = true;

      playerSetups[displayIndex].playerChoiceInfoValuesText.text = character.GetMaxHealthString() + "\n"
        + character.GetAttackPowerString() + "\n"
        + character.Speed + SPEED_SUFFIX + "\n"
        + character.MaxSpecialPoints;
      playerSetups[displayIndex].playerChoiceInfoValuesText.enabled = true;

      playerSetups[displayIndex].playerChoiceQuoteText.text = QUOTES[id];
      playerSetups[displayIndex].playerChoiceQuoteText.enabled = true;
    }

    /// <summary>
    /// Any device with an entry in ignoreJoinLookup is skipped, whether the entry is true or false.
    /// </summary>
    bool ExitButtonWasPressedOnAnyDevice()
    {
      var devices = InControl.InputManager.Devices;

      for (int i = devices.Count - 1; i >= 0; i--)
      {
        if (ignoreJoinLookup.ContainsKey(devices[i]))
        {
          continue;
        }

        if (ExitButtonWasPressedOnDevice(devices[i]))
        {
          return true;
        }
      }

      return false;
    }
    bool ExitButtonWasPressedOnDevice(InputDevice inputDevice)
    {
      return inputDevice.HasCancelInput();
    }
    /// <summary>
    /// Arcade mode uses a different key set from the Escape, Backspace and Delete keys used
    /// elsewhere.
    /// </summary>
    bool ExitButtonWasPressedOnDesktop()
    {
      if (InputManager.IsInArcade)
      {
        return Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.Tab);
      }
      else
      {
        return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Delete);
      }
    }
    bool JoinButtonWasPressedOnAnyDevice()
    {
      var devices = InControl.InputManager.Devices;

      for (int i = devices.Count - 1; i >= 0; i--)
      {
        if (ignoreJoinLookup.ContainsKey(devices[i]))
        {
          continue;
        }

        if (JoinButtonWasPressedOnDevice(devices[i]))
        {
          return true;
        }
      }

      return false;
    }
    /// <summary>
    /// Unknown devices join on any button except Button6, which must be neither pressed, newly
    /// pressed nor repeating. Known devices join on Command or any of the four action buttons.
    /// </summary>
    bool JoinButtonWasPressedOnDevice(InputDevice inputDevice)
    {
      if (inputDevice.IsUnknown)
      {
        return inputDevice.AnyButtonWasPressed && !inputDevice.GetControl(InputControlType.Button6).WasPressed
          && !inputDevice.GetControl(InputControlType.Button6).IsPressed && !inputDevice.GetControl(InputControlType.Button6).WasRepeated;
      }
      else
      {
        return (inputDevice.CommandWasPressed
          || inputDevice.Action1.WasPressed
          || inputDevice.Action2.WasPressed
          || inputDevice.Action3.WasPressed
          || inputDevice.Action4.WasPressed);
      }
    }
    bool JoinButtonWasPressedOnDesktop()
    {
      // && binds tighter than ||. A left mouse click alone counts, while a BackQuote press counts
      // only together with a click.
      bool result = 
        (!Input.GetKeyDown(KeyCode.BackQuote) 
        && InControl.InputManager.AnyKeyIsPressed && Input.anyKeyDown 
        || Input.GetMouseButtonDown(0));

      return result;
    }
    /// <summary>
    /// Scans only the first LocalPlayerCount players and returns the first whose device reference
    /// matches, or null.
    /// </summary>
    PlayerInfo FindPlayerUsingDevice(InputDevice inputDevice)
    {
      for (int i = 0; i < LocalPlayerCount; i++)
      {
        var player = PlayerManager.Players[i];

        if (player.inputDevice != inputDevice)
        {
          continue;
        }

        if (player.inputDevice.Name == DESKTOP && inputDevice.Name != DESKTOP)
        {
          continue;
        }

        return player;
      }

      return null;
    }
    bool IsPlayerUsingDevice(InputDevice inputDevice)
    {
      return FindPlayerUsingDevice(inputDevice) != null;
    }
    bool IsDesktopPlayer()
    {
      return FindPlayerUsingDevice(DesktopInputDevice) != null;
    }

    void PlaySound_PlayerNavigate()
    {
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerNavigate);
    }
    void PlaySound_PlayerJoin()
    {
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerJoin);
    }
    void PlaySound_PlayerSelect()
    {
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerSelect);
    }
    void PlaySound_PlayerDeselect()
    {
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerDeselect);
    }

    public void BeginGame()
    {
      // The begin sound is queued before the scene change for every mode.
      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.GameSessionBegin);

      switch (GameManager.m_GameMode)
      {
      case GameMode.Onslaught:
        SceneID outSceneID;
        // DesiredStage is cast to the mode's stage enum. A value with no table entry loads the
        // base Onslaught or Duel scene.
        if (onslaughtSceneIDLookup.TryGetValue((OnslaughtStageType)GameManager.DesiredStage, out outSceneID))
        {
          EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, outSceneID));
        }
        else
        {
          EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.Onslaught));
        }
        break;
      case GameMode.Duel:
        SceneID outDuelSceneID;
        if (duelSceneIDLookup.TryGetValue((DuelStageType)GameManager.DesiredStage, out outDuelSceneID))
        {
          EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, outDuelSceneID));
        }
        else
        {
          EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.Duel));
        }
        break;
      case GameMode.Revengeance:
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.EvilLaugh, 1f, 0.8f);

        EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.RevengeanceStage1));
        break;
      // Classic and every other mode without its own case start the classic first stage.
      case GameMode.Classic:
      default:
        ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.EvilLaugh, 1f, 0.8f);

        EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.ClassicStage1_1));
        break;
      }
    }
    /// <summary>
    /// Disabling first stops Update from handling more input while the title scene change is
    /// pending.
    /// </summary>
    public void ReturnToTitleScreen()
    {
      enabled = false;

      EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.Title));
    }

    /// <summary>
    /// Returns the lowest player id not held by any slot. For ids {1} it returns 0, for {0} it
    /// returns 1, and for {0, 1} the loop ends and returns 2.
    /// </summary>
    int GetFirstAvailableSlot()
    {
      int id = 0;

      for (int i = 0; i < MAX_PLAYERS; i++)
      {
        for (int j = 0; j < playerSetups.Length; j++)
        {
          if (playerSetups[j].playerId < 0)
          {
            continue;
          }

          if (playerSetups[j].playerId == i)
          {
            id++;
            break;
          }
        }

        if (id == i)
        {
          return id;
        }
      }

      return id;
    }

    /// <summary>
    /// Returns the first slot with a negative playerId, or 0 when all are claimed. Callers can tell
    /// "full" from "slot 0 free" only by checking that slot's playerId, as JoinCheck does.
    /// </summary>
    int GetEmptyPlayerSetupIndex()
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        if (playerSetups[i].playerId < 0)
        {
          return i;
        }
      }

      return 0;
    }

    /// <summary>
    /// Compares against every slot, so passing -1 reports true whenever any slot is empty.
    /// </summary>
    bool IsPlayerIDInUse(int id)
    {
      for (int i = 0; i < playerSetups.Length; i++)
      {
        if (playerSetups[i].playerId == id)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Serialized per slot in the inspector. state and playerId are separate fields, and only the
    /// Empty state resets playerId.
    /// </summary>
    [Serializable]
    public class PlayerSetup
    {
      public PlayerSetupState state = PlayerSetupState.Empty;
      public enum PlayerSetupState
      {
        Empty,
        Idle,
        Ready,
      }

      public int playerId = -1;

      [Space]
      public InputHandler_InControl inputHandler;

      [Space]
      public Animator _animator;
      [Space]
      public Image playerChoiceDisplay;

      [SerializeField]
      Text playerDeviceText;

      // For adjusting transparency when ready
      public Image maskImage;

      /// <summary>
      /// An absolute unscaled-time deadline, not a duration. The default 0 leaves a slot ready for
      /// input from the start.
      /// </summary>
      public float inputDelayTimer;

      public string PlayerDeviceString { get { return playerDeviceText.text; } }

      /// <summary>
      /// The colour given to an arrow when it is bounced. LerpArrowScale eases it back to
      /// defaultArrowColor.
      /// </summary>
      readonly Color highlightColor = new Color(1f, 0.75f, 0.1f);

      [Space]
      public Transform playerParent;

      [Space]
      public Text playerChoiceNameText;

      public Text playerChoiceInfoLabelsText;
      public Text playerChoiceInfoValuesText;

      public Text playerChoiceQuoteText;

      public Text rightArrow;
      public Text leftArrow;

      Vector3 defaultPlayerImagePosition;

      const float BOUNCE = 1.5f;
      const float SPEED = 5f;

      float lastChangeTime = 0f;
      Color defaultArrowColor;

      /// <summary>
      /// Captures the arrow colour and portrait position as the rest values the per-frame
      /// animations return to.
      /// </summary>
      public void Init()
      {
        defaultArrowColor = leftArrow.color;

        UpdateDefaultPlayerImagePos();
      }
      public void UpdateDeviceText(string s, Color color)
      {
        playerDeviceText.text = s;
        playerDeviceText.color = color;
        playerDeviceText.enabled = true;
      }
      /// <summary>
      /// Changes only the colour, keeping the current text and visibility.
      /// </summary>
      public void UpdateDeviceText(Color color)
      {
        playerDeviceText.color = color;
      }
      /// <summary>
      /// Ready resets the portrait to its base scale before punching it, so punches do not
      /// compound. It also hides the mask and arrows. Idle restores them.
      /// </summary>
      public void SetState(PlayerSetupState _state)
      {
        state = _state;

        switch (state)
        {
        case PlayerSetupState.Ready:
          iTween.Stop(playerChoiceDisplay.gameObject);
          UpdateScale();
          iTween.PunchScale(playerChoiceDisplay.gameObject, Vector3.one * 0.25f, ITWEEN_DURATION);
          playerDeviceText.color = selectedColor;
          maskImage.enabled = false;
          rightArrow.enabled = false;
          leftArrow.enabled = false;
          break;
        case PlayerSetupState.Empty:
          playerId = -1;
          inputHandler.SetInputDevice(null);
          break;
        case PlayerSetupState.Idle:
          playerDeviceText.color = Color.white;
          maskImage.enabled = true;
          rightArrow.enabled = true;
          leftArrow.enabled = true;
          break;
        }
      }

      public void UpdateChangeTime()
      {
        lastChangeTime = Time.time;
      }
      public void BounceRightArrow()
      {
        rightArrow.color = highlightColor;
        rightArrow.transform.localScale = Vector3.one * BOUNCE;
      }
      public void BounceLeftArrow()
      {
        leftArrow.color = highlightColor;
        leftArrow.transform.localScale = Vector3.one * BOUNCE;
      }

      /// <summary>
      /// y eases from one unit below the rest position up to it, with t = (Time.time -
      /// lastChangeTime) * SPEED clamped to 1 by Lerp. For example, 0.1 s after a change t is 0.5,
      /// so the portrait is half a unit low, and it arrives after 0.2 s of scaled time.
      /// </summary>
      public void UpdatePlayerImagePos()
      {
        float index = 0;

        playerChoiceDisplay.transform.position = new Vector3(
          playerChoiceDisplay.transform.position.x,
          Mathf.Lerp(defaultPlayerImagePosition.y + index - 1f, defaultPlayerImagePosition.y + index, (Time.time - lastChangeTime) * SPEED),
          playerChoiceDisplay.transform.position.z);
      }
      /// <summary>
      /// The target scale ping-pongs between 1 and 1 + INPUT_DELAY. At 60 fps the 10 * deltaTime
      /// factor moves about a sixth of the way each frame, so a bounced arrow at scale 1.5 eases
      /// back within a fraction of a second.
      /// </summary>
      public void LerpArrowScale(float deltaTime)
      {
        float index = 1f + Mathf.PingPong(Time.time * ITWEEN_DURATION, INPUT_DELAY);

        leftArrow.color = Color.Lerp(leftArrow.color, defaultArrowColor, 10f * deltaTime);
        rightArrow.color = Color.Lerp(rightArrow.color, defaultArrowColor, 10f * deltaTime);

        leftArrow.transform.localScale = Vector3.Lerp(leftArrow.transform.localScale, Vector3.one * index, 10f * deltaTime);
        rightArrow.transform.localScale = Vector3.Lerp(rightArrow.transform.localScale, Vector3.one * index, 10f * deltaTime);
      }
      public void UpdateScale()
      {
        playerChoiceDisplay.transform.localScale = scale * Vector3.one;
      }
      public void UpdateDefaultPlayerImagePos()
      {
        defaultPlayerImagePosition = playerChoiceDisplay.transform.position;
      }
      /// <summary>
      /// The comparison is strict, so input is refused up to and including the exact deadline.
      /// </summary>
      public bool IsReadyForInput()
      {
        return inputDelayTimer < Time.unscaledTime;
      }

      /// <summary>
      /// Set to 0.8 or 1 by UpdatePlayerDisplay and applied by UpdateScale, which also restores it
      /// before each ready punch.
      /// </summary>
      public float scale = 1f;
    }
  }
}
