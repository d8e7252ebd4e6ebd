using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// Menu screens that a scene would hold, built by hand inside a booted game: player select, the records board,
	/// menu navigation and the in-game join picker.
	/// </summary>
	public class MenuTests
	{
		[Theory]
		[InlineData(GameMode.Classic, 0, SceneID.ClassicStage1_1)]
		[InlineData(GameMode.Revengeance, 0, SceneID.RevengeanceStage1)]
		[InlineData(GameMode.Onslaught, 1, SceneID.Onslaught_Ship)]
		public void PlayerSelectJoinAndReadyCountDownToTheModesFirstStage(GameMode mode, int stage, SceneID expected)
		{
			using (var game = new Game())
			{
				GameManager.SetGameMode(mode);
				// DesiredStage is static, so the finally block resets it for the tests that
				// follow.
				GameManager.DesiredStage = stage;
				var scenes = new List<SceneID>();
				EventManager.EventDelegate<QuerySceneChangeEvent> listen = e => scenes.Add(e.TargetSceneID);
				EventManager.AddGlobalListener(listen);
				// The listener is global, so it is removed even when an assert fails.
				try
				{
					UIPlayerSelect_MenuScene screen = BuildPlayerSelect();
					game.Step(2);

					// Return joins through the desktop device, and the session starts with 5
					// continues.
					game.Press(KeyCode.Return);
					Assert.Equal(1, PlayerManager.LocalPlayerCount);
					Assert.Equal("Desktop", PlayerManager.Players[0].inputDevice.Name);
					Assert.Equal(5, PlayerManager.Continues);

					// Ready is pressed half a second after the join.
					game.Step(30);
					game.Press(KeyCode.Return);
					Assert.Single(screen.ReadyPlayers);
					Assert.Empty(scenes);

					// No scene change after two seconds of countdown; one more second brings
					// exactly one query for the mode's first stage.
					game.Step(2 * 60);
					Assert.Empty(scenes);
					game.Step(60);
					Assert.Equal(new[] { expected }, scenes);
				}
				finally
				{
					EventManager.RemoveGlobalListener(listen);
					GameManager.DesiredStage = 0;
				}
			}
		}

		[Fact]
		public void PlayerSelectTwoPadsJoiningTheLastSlotAtOnceFillItOnceAndADetachedPadLeaves()
		{
			using (var game = new Game())
			{
				BuildPlayerSelect();
				var pads = new[] { new InControl.InputDevice("pad 0"), new InControl.InputDevice("pad 1"), new InControl.InputDevice("pad 2") };
				foreach (var pad in pads) { InControl.InputManager.AttachDevice(pad); }
				// The frame skips that follow a device change run out.
				game.Step(10);
				Press(game, pads[0], InControl.InputControlType.Action1);

				// Pads 1 and 2 press join in the same frame; only one of them takes slot 1.
				foreach (var pad in pads) { pad.GetControl(InControl.InputControlType.Action1).SetValue(pad == pads[0] ? 0f : 1f); }
				game.Step(1);
				foreach (var pad in pads) { pad.GetControl(InControl.InputControlType.Action1).SetValue(0f); }
				game.Step(1);
				Assert.Equal(new[] { "pad 0", "pad 2" }, PlayerManager.Players.ConvertAll(p => p.inputDevice.Name));

				// Slot 0 leaves, then the pad in slot 1 is unplugged: nobody stays joined.
				game.Step(30);
				// Action2 takes pad 0 out of slot 0.
				Press(game, pads[0], InControl.InputControlType.Action2);
				// Unplugging the pad in slot 1 removes that player too.
				InControl.InputManager.DetachDevice(pads[2]);
				game.Step(2);
				Assert.Equal(0, PlayerManager.LocalPlayerCount);
			}
		}

		[Fact]
		public void PlayerSelectEscapeTwiceInAnEmptyRoomReturnsToTitle()
		{
			using (var game = new Game())
			{
				var scenes = new List<SceneID>();
				EventManager.EventDelegate<QuerySceneChangeEvent> listen = e => scenes.Add(e.TargetSceneID);
				EventManager.AddGlobalListener(listen);
				try
				{
					BuildPlayerSelect();
					game.Step(2);

					// The first Escape in an empty room asks for no scene; only the second asks
					// for the title.
					game.Press(KeyCode.Escape);
					game.Step(2);
					Assert.Empty(scenes);
					game.Press(KeyCode.Escape);
					Assert.Equal(new[] { SceneID.Title }, scenes);
					Assert.Equal(0, PlayerManager.LocalPlayerCount);
				}
				finally
				{
					EventManager.RemoveGlobalListener(listen);
				}
			}
		}

		[Fact]
		public void RecordsBoardPagesSkipTheClassicPlusPageUntilAClassicClear()
		{
			using (var game = new Game())
			{
				UIRecords board = BuildRecordsBoard(out Transform pages);
				game.Step(2);
				Text pageText = pages.GetComponentInChildren<Text>();
				// The locked leaderboards are not counted, so there are two pages.
				Assert.Equal("1 / 2", pageText.text);

				// A page flip from menu navigation skips both locked leaderboards.
				EventManager.QueueGlobalEvent(new MenuPageFlipEvent(null, null, Vector2.right));
				game.Step(2);
				Assert.Equal("2 / 2", pageText.text);
				// Next from the last page wraps to the first, and previous from the first wraps to
				// the last.
				board.NextPanel();
				Assert.Equal("1 / 2", pageText.text);
				board.PreviousPanel();
				Assert.Equal("2 / 2", pageText.text);

				// A classic clear unlocks the Classic+ page, so the count becomes 3 at the next
				// page change.
				ServiceLocator<RecordsProvider>.GetService().TallyRecord(RecordType.CLASSIC_CLEARS_GREY);
				board.PreviousPanel();
				Assert.Equal("2 / 3", pageText.text);
			}
		}

		/// <summary>The records board with its title, page display and row prefabs.</summary>
		private static UIRecords BuildRecordsBoard(out Transform pageParent)
		{
			var tally = GameObject.CreateAsset("Record Tally");
			var row = tally.AddComponent<UIRecordTally>();
			foreach (string image in new[] { "icon", "background", "progressBar", "progressBarBG" })
				Game.Set(row, image, Game.Child(tally, image).AddComponent<Image>());
			foreach (string text in new[] { "labelText", "descriptionText", "amountText" })
				Game.Set(row, text, Game.Child(tally, text).AddComponent<Text>());

			var pages = GameObject.CreateAsset("Page Display");
			var display = pages.AddComponent<HUDPageDisplay>();
			Game.Set(display, "pageText", pages.AddComponent<Text>());

			var root = new GameObject("Records");
			// Unity does not wake components on an inactive object, so the board wakes only after
			// SetActive(true), with every field already set.
			root.SetActive(false);
			var board = root.AddComponent<UIRecords>();
			Game.Set(board, "titleText", Game.Child(root, "Title").AddComponent<Text>());
			Game.Set(board, "recordTallyParent", Game.Child(root, "Rows").transform);
			Game.Set(board, "recordTallyPrefab", row);
			pageParent = Game.Child(root, "Pages").transform;
			Game.Set(board, "pageDisplayParent", pageParent);
			Game.Set(board, "pageDisplayPrefab", display);
			Game.Set(board, "leftArrowGO", Game.Child(root, "Left"));
			Game.Set(board, "rightArrowGO", Game.Child(root, "Right"));
			Game.Set(board, "spriteDatabase", Resources.Load<SpriteTypeDictionaryDatabase>("Sprites"));
			root.SetActive(true);
			return board;
		}

		[Fact]
		public void MenuNavigationMovesTheSelectionDownAndConfirmClicksIt()
		{
			using (var game = new Game())
			{
				var canvas = new GameObject("Canvas");
				canvas.SetActive(false);
				canvas.AddComponent<GraphicRaycaster>();
				canvas.AddComponent<InputHandler_InControl_AllDevices>();
				var navigation = canvas.AddComponent<MenuNavigationHandler>();
				int topClicks = 0, bottomClicks = 0;
				Selectable top = Button(canvas, "Top", 100f, () => topClicks++);
				Selectable bottom = Button(canvas, "Bottom", -100f, () => bottomClicks++);
				canvas.SetActive(true);
				game.Step(2);

				// Nothing is selected at first, so the first Down selects the top button and the
				// second Down moves to the bottom one.
				game.Press(KeyCode.DownArrow);
				Assert.Same(top, navigation.CurrentSelection);
				game.Press(KeyCode.DownArrow);
				Assert.Same(bottom, navigation.CurrentSelection);
				game.Press(KeyCode.Return);
				// Confirm clicks only the selected button.
				Assert.Equal((0, 1), (topClicks, bottomClicks));

				// A pad listed after an unknown-layout device still navigates.
				var pad = new InControl.InputDevice("pad");
				// The unknown-layout device is attached first so the pad comes after it in the
				// device list.
				InControl.InputManager.AttachDevice(new InControl.InputDevice("unknown") { IsUnknown = true });
				InControl.InputManager.AttachDevice(pad);
				game.Step(10);
				Press(game, pad, InControl.InputControlType.DPadUp);
				Assert.Same(top, navigation.CurrentSelection);
			}
		}

		private static Selectable Button(GameObject canvas, string name, float y, System.Action onClick)
		{
			var go = Game.Child(canvas, name);
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			go.transform.localPosition = new Vector3(0f, y, 0f);
			var selectable = go.AddComponent<Selectable>();
			var click = new UnityEngine.Events.UnityEvent();
			click.AddListener(onClick);
			Game.Set(selectable, "OnClick", click);
			return selectable;
		}

		[Fact]
		public void InGameJoinSpendsAContinueThePickerCancelsOrSpawnsAndALostPadIsReclaimedByAnyPress()
		{
			using (var game = new Game())
			{
				game.EnterScene("ClassicStage1_1");
				Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.Game));
				var added = new List<int>();
				EventManager.AddGlobalListener<PlayerAddedEvent>(e => added.Add(e.m_ID));
				var manager = GameObject.CreateAsset("Player Manager").AddComponent<PlayerManager>();
				var fighters = new List<Player>();
				foreach (string name in new[] { "Grey", "Cheeks", "Red" })
				{
					fighters.Add(Game.ActorPrefab<Player>(name, "Player", 3));
					fighters[fighters.Count - 1].gameObject.AddComponent<InputHandler_InControl>();
				}
				Game.Set(manager, "playerPrefab", fighters.ToArray());
				UnityEngine.Object.Instantiate(manager);
				GameObject picker = BuildJoinPicker(0);
				var pad = new InControl.InputDevice("pad");
				InControl.InputManager.AttachDevice(pad);
				// The join delay runs out.
				game.Step(10);

				// A press joins: a continue is spent and the picker opens; cancel refunds it.
				Press(game, pad, InControl.InputControlType.Action1);
				// Joining spends one of 6 continues; cancelling with Action2 gives it back and
				// closes the picker.
				Assert.Equal((1, 5, true), (PlayerManager.LocalPlayerCount, PlayerManager.Continues, picker.activeSelf));
				Press(game, pad, InControl.InputControlType.Action2);
				Assert.Equal((0, 6, false), (PlayerManager.LocalPlayerCount, PlayerManager.Continues, picker.activeSelf));

				// Joining again and confirming spawns the fighter and closes the picker.
				game.Step(5);
				// The first press joins and opens the picker, and the second confirms the fighter.
				Press(game, pad, InControl.InputControlType.Action1);
				Press(game, pad, InControl.InputControlType.Action1);
				game.Step(2);
				Assert.Equal(new[] { 0 }, added);
				Assert.True(PlayerManager.Players[0].m_Player);
				Assert.False(picker.activeSelf);

				// The pad is lost; any desktop press takes the empty slot back.
				InControl.InputManager.DetachDevice(pad);
				game.Step(5);
				// A lost pad leaves its slot joined, holding InputDevice.Null.
				Assert.Same(InControl.InputDevice.Null, PlayerManager.Players[0].inputDevice);
				game.Press(KeyCode.Space);
				Assert.Same(PlayerManager.DesktopInputDevice, ((InputHandler_InControl)PlayerManager.Players[0].m_Player.m_InputHandler).Device);
			}
		}

		[Fact]
		public void ArcadeKeysTwoThenOneJoinCabinetSlotsOneAndZero()
		{
			using (var game = new Game())
			{
				game.EnterScene("ClassicStage1_1");
				Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.Game));
				new GameObject("Player Manager").AddComponent<PlayerManager>();
				game.Run("arcade");
				try
				{
					// The join delay runs out.
					game.Step(10);
					game.Press(KeyCode.Alpha2);
					// Key 2 took slot 1 first; key 1 then takes slot 0, and the second press of 2
					// adds no one.
					game.Press(KeyCode.Alpha1);
					game.Press(KeyCode.Alpha2);
					Assert.Equal(new[] { "0 Arcade P1", "1 Arcade P2" }, PlayerManager.Players.ConvertAll(p => p.id + " " + p.inputDevice.Name));
				}
				finally
				{
					// Arcade input is static, so it is switched off even when an assert fails.
					InputManager.SetArcadeInput(false);
				}
			}
		}

		/// <summary>The in-game picker for one player slot, hidden until that slot's PlayerInfo is added.</summary>
		private static GameObject BuildJoinPicker(int playerId)
		{
			var root = new GameObject("Join Picker " + playerId);
			// Inactive until every field is set, for the same reason as the records board.
			root.SetActive(false);
			var picker = root.AddComponent<UIPlayerSelect_GameScene>();
			Game.Set(picker, "graphics", new Graphic[] { Game.Child(root, "Frame").AddComponent<Image>() });
			Game.Set(picker, "activateGO", Game.Child(root, "Active"));
			Game.Set(picker, "portraitImage", Game.Child(root, "Portrait").AddComponent<Image>());
			Game.Set(picker, "portraitBGImage", Game.Child(root, "Portrait BG").AddComponent<Image>());
			Game.Set(picker, "shineGraphics", new Graphic[0]);
			Game.Set(picker, "playerId", playerId);
			root.SetActive(true);
			return root;
		}

		private static void Press(Game game, InControl.InputDevice pad, InControl.InputControlType control)
		{
			// One frame held and one frame released, so each call is one press and takes two
			// frames.
			pad.GetControl(control).SetValue(1f);
			game.Step(1);
			pad.GetControl(control).SetValue(0f);
			game.Step(1);
		}

		/// <summary>The player select canvas: two slots, each with its texts, images and input handler, and three fighters.</summary>
		private static UIPlayerSelect_MenuScene BuildPlayerSelect()
		{
			var root = new GameObject("Player Select");
			root.SetActive(false);
			var setups = new UIPlayerSelect_MenuScene.PlayerSetup[2];
			for (int i = 0; i < setups.Length; i++)
			{
				var slot = Game.Child(root, "Slot " + i);
				setups[i] = new UIPlayerSelect_MenuScene.PlayerSetup
				{
					inputHandler = Game.Child(slot, "Input").AddComponent<InputHandler_InControl>(),
					_animator = Game.Child(slot, "Animator").AddComponent<Animator>(),
					playerChoiceDisplay = Game.Child(slot, "Choice").AddComponent<Image>(),
					maskImage = Game.Child(slot, "Mask").AddComponent<Image>(),
					playerChoiceNameText = Game.Child(slot, "Name").AddComponent<Text>(),
					playerChoiceInfoLabelsText = Game.Child(slot, "Labels").AddComponent<Text>(),
					playerChoiceInfoValuesText = Game.Child(slot, "Values").AddComponent<Text>(),
					playerChoiceQuoteText = Game.Child(slot, "Quote").AddComponent<Text>(),
					leftArrow = Game.Child(slot, "Left").AddComponent<Text>(),
					rightArrow = Game.Child(slot, "Right").AddComponent<Text>(),
				};
				Game.Set(setups[i], "playerDeviceText", Game.Child(slot, "Device").AddComponent<Text>());
			}

			var fighters = new Player[3];
			for (int i = 0; i < fighters.Length; i++)
			{
				var asset = GameObject.CreateAsset("Fighter " + i);
				asset.AddComponent<SpriteRenderer>();
				fighters[i] = asset.AddComponent<Player>();
			}

			var screen = root.AddComponent<UIPlayerSelect_MenuScene>();
			Game.Set(screen, "modeText", Game.Child(root, "Mode").AddComponent<Text>());
			Game.Set(screen, "exitText", Game.Child(root, "Exit").AddComponent<Text>());
			Game.Set(screen, "countdownText", Game.Child(root, "Countdown").AddComponent<Text>());
			Game.Set(screen, "playerSetups", setups);
			Game.Set(screen, "playerPrefabs", fighters);
			root.SetActive(true);
			return screen;
		}

	}
}
