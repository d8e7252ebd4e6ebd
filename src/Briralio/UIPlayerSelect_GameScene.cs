/*
 * A per-player join panel for the game scene. When a PlayerInfoAddedEvent arrives for its
 * playerId, it takes that player's input device, shows itself and lets the player cycle a
 * character choice with left and right. Confirm creates the player, and cancel removes them.
 * Update closes the panel once the player object exists or the device is gone, and also when the
 * 10-second timer or the continues run out; those last two remove the player first. PlayerProvider
 * owns the choice; this component only copies it into `choice` to drive the portrait colour and
 * sprite.
 */
using InControl;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Briralio
{
	public class UIPlayerSelect_GameScene : MonoBehaviour
	{
		private SpriteTypeDictionaryDatabase iconDatabase;

		[SerializeField]
		private Graphic[] graphics;
		[SerializeField]
		private GameObject activateGO;

		[Space, SerializeField]
		private Image portraitImage;
		[SerializeField]
		private Image portraitBGImage;

		[SerializeField]
		private Graphic[] shineGraphics;

		/// <summary>
		/// Blend factor in the range 0..1 for the shine graphics; pingPongDirection flips its sign
		/// at either end.
		/// </summary>
		private float colorPingPong = 0f;
		private int pingPongDirection = 1;

		private const float PING_PONG_MULTIPLIER = 10f;
		private Color highlightColor = new Color(1f, 0.5f, 0.25f, 1f);


		/// <summary>
		/// Indexed by the provider's choice id in ToggleChoice, so a choice must lie in 0..3 here
		/// and within PlayerColors.
		/// </summary>
		private static readonly SpriteType[] spriteTypeLookup =
		{
			SpriteType.Grey,
			SpriteType.Cheeks,
			SpriteType.Red,
			SpriteType.Chuckles
		};

		[SerializeField]
		private int playerId;

		private int choice;
		private Color defaultTextColor;

		/// <summary>
		/// Seconds left to confirm; OnEnable resets it.
		/// </summary>
		private float timer = DURATION;
		private const float DURATION = 10f;

		private InputDevice inputDevice;
		private GameMode m_GameMode
		{
			get
			{
				return GameManager.m_GameMode;
			}
		}
		private int Continues
		{
			get
			{
				return ServiceLocator<PlayerProvider>.GetService().Continues;
			}
		}

		private SpriteTypeDictionaryDatabase IconDatabase
		{
			get
			{
				// Unity's bool conversion is also false for a destroyed asset, which makes it load
				// again.
				if (!iconDatabase)
				{
					iconDatabase = Resources.Load<SpriteTypeDictionaryDatabase>("Sprites");
				}
				return iconDatabase;
			}
		}

		private void Awake()
		{
			// The subscriptions are made in Awake and dropped in OnDestroy, so they stay live
			// while the object is inactive. That lets HandleOnPlayerInfoAdded bring the hidden
			// panel back.
			Activate(false);
            InControl.InputManager.OnDeviceDetached += InputManager_OnDeviceDetached; ;
			EventManager.AddGlobalListener<PlayerInfoAddedEvent>(HandleOnPlayerInfoAdded);
		}

		private void OnDestroy()
		{
			InControl.InputManager.OnDeviceDetached -= InputManager_OnDeviceDetached;
			EventManager.RemoveGlobalListener<PlayerInfoAddedEvent>(HandleOnPlayerInfoAdded);
		}

		private void OnEnable()
		{
			timer = DURATION;
			choice = ServiceLocator<PlayerProvider>.GetService().GetFirstFreeChoice(playerId);
			activateGO.SetActive(true);
			SetGraphicsVisible(true);

			SubscribeInputEvents(true);
		}

		private void OnDisable()
		{
			activateGO.SetActive(false);
			SetGraphicsVisible(false);

			SubscribeInputEvents(false);

			CheckGameOver();
		}

		private void Activate(bool value)
		{
			// Both the GameObject and the component are switched so that OnEnable and OnDisable
			// run.
			gameObject.SetActive(value);
			this.enabled = value;
		}

		private void CheckGameOver()
		{
			EventManager.QueueGlobalEvent(new GameOverCheckEvent(this, 0f));
		}

		private void SubscribeInputEvents(bool value)
		{
		}
		private void Update()
		{
			// The panel closes without removing the player once a player object exists, and also
			// when there is no usable device.
			if ((ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfID(playerId) != null && 
				ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfID(playerId).m_Player) || 
				inputDevice == null || 
				inputDevice == InputDevice.Null)
			{
				Activate(false);
				return;
			}

			HandleInput();

			UpdateColorPingPong(PING_PONG_MULTIPLIER * Time.deltaTime);

			timer -= Time.deltaTime;
			// Running out of time or continues removes the pending player, not just the panel.
			if(timer <= 0f || Continues <= 0)
			{
				CancelJoin();
				Activate(false);
			}
		}

		private void SetGraphicsVisible(bool value)
		{
			for (int i = 0; i < graphics.Length; i++)
			{
				graphics[i].enabled = value;
			}
		}

		public void SetTargetActor(int id)
		{
			PlayerInfo playerInfoOfID = ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfID(id);
			if (playerInfoOfID != null)
			{
				inputDevice = playerInfoOfID.inputDevice;
			}

			playerId = id;
		}

		private void UpdateColorPingPong(float deltaTime)
		{
			// At multiplier 10, one full sweep takes 0.1s. For example, at 0.95 with a step of
			// 0.16 the value clamps to 1, which equals Max(1,0), so the direction becomes -1. On
			// the way down the target is Max(-1,0)=0.
			colorPingPong = Mathf.Clamp01(colorPingPong + (pingPongDirection * deltaTime));

			if (Mathf.Approximately((float)Mathf.Max(pingPongDirection, 0), colorPingPong))
			{
				pingPongDirection *= -1;
			}

			for (int i = 0; i < shineGraphics.Length; i++)
			{
				Graphic graphic = shineGraphics[i];
				// Doubling the colour also doubles alpha, and the upper end can go past 1.
				graphic.color = Color.Lerp(highlightColor, highlightColor * 2f, colorPingPong);
			}
		}

		private void AnimateNewChoice()
		{
			iTween.Stop(portraitBGImage.gameObject);
			// The scale is reset first so that a new punch does not start from a half-animated
			// scale.
			portraitBGImage.transform.localScale = Vector3.one;
			iTween.PunchScale(portraitBGImage.gameObject, Vector3.one * 1.1f, 1f);
		}

		private void HandleInput()
		{
			if (!InputManager.IsInArcade)
			{
				if (inputDevice == null || inputDevice == InputDevice.Null)
				{
					return;
				}
			}

			// Only one action is taken per frame, in the order right, left, confirm, cancel.
			if(inputDevice.HasRightInput())
			{
				ToggleChoice(1);
			}
			else if(inputDevice.HasLeftInput())
			{
				ToggleChoice(-1);
			}
			else if(inputDevice.HasConfirmInput())
			{
				// On the next Update the player object exists, and the panel closes.
				PlayerManager.instance.CreatePlayerFor(playerId);
				PlaySelectSound();
			}
			else if(inputDevice.HasCancelInput())
			{
				CancelJoin();
			}
		}


		private void HandleOnPlayerInfoAdded(PlayerInfoAddedEvent e)
		{
			if(e.m_ID != playerId)
				return;

			SetTargetActor(e.m_ID);
			PlayConfirmSound();
			Activate(true);
			// A step of 0 refreshes the portrait without moving the choice.
			ToggleChoice(0);
		}
		private void InputManager_OnDeviceDetached(InputDevice obj)
		{
			PlayerInfo playerInfoOfID = ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfID(playerId);

			// Once the player has been created, the loss of a device is no longer this panel's
			// concern.
			if (playerInfoOfID != null && playerInfoOfID.m_Player)
			{
				return;
			}

			if (inputDevice == obj)
			{
				// Setting the device to Null makes Update close the panel if it is shown again
				// before a new device is set.
				inputDevice = InputDevice.Null;
				CancelJoin();

				Activate(false);
			}
		}
		private void InputHandler_OnUp(object sender, EventArgs e)
		{
			if (Time.timeScale <= 0f)
			{
				return;
			}

			ToggleChoice(1);
		    AnimateNewChoice();
		}

		private void InputHandler_OnDown(object sender, EventArgs e)
		{
			if (Time.timeScale <= 0f)
			{
				return;
			}

			ToggleChoice(-1);
			AnimateNewChoice();
		}

		private void InputHandler_OnConfirm(object sender, EventArgs e)
		{
			if (Time.timeScale <= 0f)	
			{
				return;
			}

			// A negative choice counts as no selection and cancels the join.
			if (choice >= 0)
			{
				PlayConfirmSound();
			}else{
				CancelJoin();
			}

			Activate(false);
		}
			
		private void ToggleChoice(int input)
		{
			ServiceLocator<PlayerProvider>.GetService().IncrementPlayerChoiceId(playerId, input);

			// The stored id is read back from the provider instead of adding input to the local
			// choice, so the provider decides the result.
			choice = ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfID(playerId).playerChoiceId;

			portraitBGImage.color = ((Color)ServiceLocator<PlayerProvider>.GetService().PlayerColors[choice]);
			portraitImage.sprite = IconDatabase.GetElementAt(spriteTypeLookup[choice]);

			PlayNavigateSound();
		}

		private void CancelJoin()
		{
			ServiceLocator<PlayerProvider>.GetService().RemovePlayer(playerId);
			PlayCancelSound();
			Activate(false);
		}

		private void PlayConfirmSound()
		{
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerJoin, 1f, 1f);
		}

		private void PlaySelectSound()
		{
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerSelect, 1f, 1f);
		}

		private void PlayCancelSound()
		{
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.MenuCancel, 1f, 1f);
		}

		private void PlayNavigateSound()
		{
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.PlayerNavigate, 1f, 1f);
		}
	}
}
