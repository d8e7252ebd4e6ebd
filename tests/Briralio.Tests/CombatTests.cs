using System;
using System.Reflection;
using Briralio.AI;
using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>
	/// The combat core in a gameplay scene: actors built as a scene would hold them (body, collider, a child sprite,
	/// an avatar and the attack set from the database), stepped by the Game state through EntityManager.
	/// </summary>
	public class CombatTests
	{
		[Fact]
		public void EnemyStateMachineRunsEntranceStunKnockdownAndDeath()
		{
			using (var game = StartStage())
			{
				Grunt grunt = Spawn<Grunt>("Grunt", new Vector3(2f, 0f, 0f), "Enemy", 3);
				game.Step(3);
				Assert.Equal(GameStateType.Game, GameManager.GameInstance.State);
				Assert.True(grunt.IsInState(ActionType.EntranceQueue));

				grunt.EnterStage(EnterStageType.Appear);
				game.Step(2);
				Assert.True(grunt.IsInState(ActionType.Idle));

				game.Run("popups");
				grunt.Hit(new DamageInfo(null, grunt, 1, DamageType.Standard));
				Assert.Equal(2, grunt.Health);
				Assert.True(grunt.IsInState(ActionType.Stunned));
				game.Step();
				// The hit shows its damage number.
				Assert.Contains(UnityEngine.Object.FindObjectsOfType<UIDamagePopupAnim>(), popup => popup.GetComponent<UnityEngine.UI.Text>().text == "1");
				game.Step(60);
				Assert.True(grunt.IsInState(ActionType.Idle));

				grunt.Hit(new DamageInfo(null, grunt, 1, DamageType.Standard, true));
				Assert.True(grunt.IsInState(ActionType.Slammed));
				Assert.True(game.StepUntil(() => grunt.IsInState(ActionType.KnockedDown)));
				Assert.True(game.StepUntil(() => grunt.IsInState(ActionType.Idle)));

				var deaths = new System.Collections.Generic.List<Entity>();
				EventManager.AddGlobalListener<DeathEvent>(e => deaths.Add(e.Victim));
				grunt.Hit(new DamageInfo(null, grunt, 5, DamageType.Standard));
				Assert.Equal(0, grunt.Health);
				Assert.True(game.StepUntil(() => grunt.IsInState(ActionType.Dead)));
				game.Step(2);
				Assert.Equal(new Entity[] { grunt }, deaths);
				Assert.False(grunt.IsAlive);
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void ASpriteAnimatedHitPlaysOnceOverTheIdleLayer()
		{
			using (var game = StartStage())
			{
				Grunt grunt = Spawn<Grunt>("Grunt", new Vector3(2f, 0f, 0f), "Enemy", 3, extra: prefab =>
				{
					SpriteAnimator sprites = prefab.AddComponent<SpriteAnimator>();
					Game.Set(sprites, "spriteRenderer", prefab.GetComponentInChildren<SpriteRenderer>());
					Game.Set(sprites, "animations", new[] { Animation(AnimationTriggerType.Idle, 2), Animation(AnimationTriggerType.Hit, 3) });
				});
				SpriteAnimator animator = grunt.GetComponent<SpriteAnimator>();
				grunt.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => grunt.IsInState(ActionType.Idle)));
				Assert.Equal(AnimationTriggerType.Idle, animator.CurrentAnimationType);

				// The hit plays once over the idle layer, which then shows again.
				grunt.Hit(new DamageInfo(null, grunt, 1, DamageType.Standard));
				Assert.Equal(AnimationTriggerType.Hit, animator.CurrentAnimationType);
				Assert.True(game.StepUntil(() => animator.CurrentAnimationType == AnimationTriggerType.Idle, 30));

				// A hit cut short by deactivation still ends once the actor is active again.
				grunt.Hit(new DamageInfo(null, grunt, 1, DamageType.Standard));
				grunt.gameObject.SetActive(false);
				grunt.gameObject.SetActive(true);
				Assert.True(game.StepUntil(() => animator.CurrentAnimationType == AnimationTriggerType.Idle, 30));
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void BossGlobalStateRollsItsSpinAtLowHealth()
		{
			using (var game = StartStage())
			{
				GreySquirrel boss = Spawn<GreySquirrel>("Grey Squirrel", new Vector3(2f, 0f, 0f), "Enemy", 4, extra: prefab =>
				{
					Game.Set(prefab.GetComponent<GreySquirrel>(), "fallingDebris", new Actor[0]);
					Game.Set(prefab.GetComponent<GreySquirrel>(), "shockwaveTrails", new Actor[0]);
				});
				boss.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => boss.IsInState(ActionType.Idle)));
				boss.DepleteHealth(3);

				// Each time its slam timer runs out (about every 16 s) the global state rolls a registered move: at low
				// health a spin (3 in 5) or a slam. Up to five minutes leaves no real chance of never spinning.
				for (int i = 0; i < 6000 && !boss.IsInState(ActionType.Hammernado); i++) game.Step(1, 0.05f);
				Assert.True(boss.IsInState(ActionType.Hammernado));
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void MoleGlobalStateThrowsAPickupOnItsTimer()
		{
			using (var game = StartStage())
			{
				Pickup fungi = Game.ActorPrefab<ConfusionPickup>("Confusion Fungi", "Untagged", 1);
				Mole mole = Spawn<Mole>("Mole", new Vector3(2f, 0f, 0f), "Enemy", 3,
					extra: prefab => Game.Set(prefab.GetComponent<Mole>(), "thrownPickupPrefab", fungi));
				mole.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => mole.IsInState(ActionType.Idle)));

				Assert.True(game.StepUntil(() => mole.IsInState(ActionType.ThrowPickup), 60 * 8));
				Assert.True(game.StepUntil(() => !mole.IsInState(ActionType.ThrowPickup)));
				Assert.Single(mole.pickupInstances);
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void PlayerAttackKillsEnemyAndTheRecordsCountIt()
		{
			using (var game = StartStage())
			{
				// The grunt comes once the player has landed, so that it can't strike first.
				Player player = SpawnPlayer(new Vector3(0f, 0f, 0f));
				Assert.True(game.StepUntil(() => player.IsInState(ActionType.Idle)));
				Grunt grunt = Spawn<Grunt>("Grunt", new Vector3(0.6f, 0f, 0f), "Enemy", 1, EntityType.ClubRat);
				grunt.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => grunt.IsInState(ActionType.Idle)));
				RecordsProvider records = ServiceLocator<RecordsProvider>.GetService();
				int kills = records.GetTally(RecordType.KILLS), clubRats = records.GetTally(RecordType.CLUB_RAT_KILLS);

				// The first attack of a combo comes from the attack set's database entries.
				player.Attack();
				Assert.True(player.IsInState(ActionType.Attacking));
				Assert.Equal("ATTACK_1_A", player.GetLastAttackData()._DatabaseIDSurrogate);
				Assert.True(game.StepUntil(() => grunt.Health == 0));
				game.Step(2);

				Assert.Equal(kills + 1, records.GetTally(RecordType.KILLS));
				Assert.Equal(clubRats + 1, records.GetTally(RecordType.CLUB_RAT_KILLS));
				Assert.Equal(1, ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfPlayer(player).stats.kills);
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void PickupsAreCollectedByTheActorsThatReachThem()
		{
			using (var game = StartStage())
			{
				Player player = SpawnPlayer(new Vector3(0f, 0f, 0f));
				InControl.InputDevice pad = player.GetComponent<InputHandler_InControl>().Device;
				Assert.True(game.StepUntil(() => player.IsInState(ActionType.Idle)));
				player.DepleteHealth(player.Health - 1);
				int points = player.SpecialPoints;
				SpecialPickup special = SpawnPickup<SpecialPickup>("Special Fungi", new Vector3(1.5f, 0f, 0f));
				ConfusionPickup fungi = SpawnPickup<ConfusionPickup>("Confusion Fungi", new Vector3(5f, 0f, 0f));
				Game.Set(fungi, "statusEffect", new Confusion(0.5f));

				// The player walks right onto the special fungus.
				pad.GetControl(InControl.InputControlType.DPadRight).SetValue(1f);
				Assert.True(game.StepUntil(() => !special.gameObject.activeSelf, 120));
				pad.GetControl(InControl.InputControlType.DPadRight).SetValue(0f);
				Assert.True(player.Position.x > 0.5f);
				Assert.Equal(points + 1, player.SpecialPoints);
				Assert.Equal(player.GetMaxHealth(), player.Health);

				// A grunt that appears on the other is confused for a while.
				Grunt grunt = Spawn<Grunt>("Grunt", fungi.transform.position, "Enemy", 3);
				grunt.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => grunt.IsConfused()));
				Assert.False(fungi.gameObject.activeSelf);
				Assert.True(game.StepUntil(() => !grunt.IsConfused(), 60));
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void AShockwaveHurtsTheGroundedPlayerItRunsInto()
		{
			using (var game = StartStage())
			{
				Player player = SpawnPlayer(new Vector3(0f, 0f, 0f));
				Assert.True(game.StepUntil(() => player.IsInState(ActionType.Idle)));
				int health = player.Health;

				Spawn<Shockwave>("Shockwave", new Vector3(3f, 0f, 0f), "Enemy", 1);
				Assert.True(game.StepUntil(() => player.Health < health, 300));
				Assert.Equal(health - 1, player.Health);
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void SpecialPushesTheSpecialState()
		{
			using (var game = StartStage())
			{
				// The stage's specials manager, each of its specials a short one.
				GameObject special = GameObject.CreateAsset("Special");
				ShortSpecial shortSpecial = special.AddComponent<ShortSpecial>();
				Game.Set(shortSpecial, "startSound", new SoundType[0]);
				Game.Set(shortSpecial, "childParticleSystems", new ParticleSystem[0]);
				GameObject manager = GameObject.CreateAsset("Specials Manager");
				SpecialsManager specials = manager.AddComponent<SpecialsManager>();
				foreach (string field in new[] { "firefliesPrefab", "dragonflyPrefab", "fallingFishPrefab", "fallingWhalePrefab", "dungBeetlePrefab", "fallingHooligansSpecial", "nonePrefab" })
				{
					Game.Set(specials, field, shortSpecial);
				}
				UnityEngine.Object.Instantiate(manager);
				Player player = SpawnPlayer(new Vector3(0f, 0f, 0f));
				InControl.InputDevice pad = player.GetComponent<InputHandler_InControl>().Device;
				Assert.True(game.StepUntil(() => player.IsInState(ActionType.Idle)));
				player.AddAbilityPoint(1);
				GameStateType stateOnBegin = GameStateType.Game;
				EventManager.AddGlobalListener<SpecialBeginEvent>(e => stateOnBegin = GameManager.GameInstance.State);
				RecordsProvider records = ServiceLocator<RecordsProvider>.GetService();
				int used = records.GetTally(RecordType.SPECIALS_USED);

				pad.GetControl(InControl.InputControlType.Action4).SetValue(1f);
				game.Step(1);
				pad.GetControl(InControl.InputControlType.Action4).SetValue(0f);
				Assert.True(player.IsInState(ActionType.Special));
				// The special state's time-scale mod stops time until the special ends.
				Assert.Equal(0f, Time.timeScale);
				// A second special begun while the first plays waits in the queue, then plays after it.
				Assert.True(game.StepUntil(() => SpecialsManager.HasActiveSpecial));
				EventManager.RaiseGlobalEvent(new SpecialBeginEvent(this, player, 1));
				Assert.True(game.StepUntil(() => !player.IsInState(ActionType.Special)));
				Assert.True(game.StepUntil(() => !SpecialsManager.HasActiveSpecial));

				Assert.Equal(GameStateType.Special, stateOnBegin);
				Assert.Equal(0, player.SpecialPoints);
				Assert.Equal(used + 1, records.GetTally(RecordType.SPECIALS_USED));
				game.Step(2);
				Assert.Equal(GameStateType.Game, GameManager.GameInstance.State);
				Assert.Equal(1f, Time.timeScale);
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void DemoPlayerTargetsTheEnemyBeyondANearerCrate()
		{
			using (var game = StartStage())
			{
				// A crate as a stage holds it (body, collider, a child sprite, an avatar), beside where the demo player lands.
				GameObject crate = GameObject.CreateAsset("Crate");
				crate.transform.position = new Vector3(0.5f, 0f, 0f);
				crate.AddComponent<Rigidbody2D>();
				crate.AddComponent<BoxCollider2D>();
				SpriteRenderer sprite = Game.Child(crate, "Graphic").AddComponent<SpriteRenderer>();
				sprite.sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0f), 32f);
				Game.Set(crate.AddComponent<Smashable>(), "health", 3);
				Game.Set(crate.AddComponent<Avatar>(), "spriteRenderer", sprite);
				UnityEngine.Object.Instantiate(crate);
				Grunt grunt = Spawn<Grunt>("Grunt", new Vector3(-3f, 0f, 0f), "Enemy", 3);
				grunt.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => grunt.IsInState(ActionType.Idle)));

				DemoPlayer demo = Spawn<DemoPlayer>("Demo Player", new Vector3(0f, 0f, 0f), "Player", 10, EntityType.Grey, prefab =>
				{
					prefab.AddComponent<InputHandler_InControl>();
					prefab.AddComponent<TargetSystem_Ally>();
				});
				// The crate is no actor to fight: the demo player's first search looks past it to the grunt.
				Assert.True(game.StepUntil(() => demo.Target == grunt, 60));
				Assert.DoesNotContain("Exception", game.Output);
			}
		}

		[Fact]
		public void AnAvoidingRaccoonBacksAwayFromItsTargetTowardTheMiddleOfTheView()
		{
			using (var game = StartStage())
			{
				Player player = SpawnPlayer(new Vector3(0f, -1f, 0f));
				Raccoon raccoon = Spawn<Raccoon>("Raccoon", new Vector3(2f, -1.5f, 0f), "Enemy", 3);
				raccoon.EnterStage(EnterStageType.Appear);
				Assert.True(game.StepUntil(() => raccoon.Target == player && raccoon.IsInState(ActionType.Idle)), game.Output);
				// The view's middle is below the raccoon: it backs away from the player and down toward it.
				Camera.main.transform.position = new Vector3(0f, -2f, -10f);
				float toMiddle = GameCamera.Position.y - raccoon.Position.y;
				raccoon.ChangeState(ActionType.Avoid);
				game.Step();
				Assert.True(raccoon.IsInState(ActionType.Avoid));
				Assert.True(raccoon.DesiredMoveDirection.x > 0f);
				Assert.InRange(raccoon.DesiredMoveDirection.y, toMiddle - 0.1f, toMiddle + 0.1f);
			}
		}

		/// <summary>Boots and changes to the first stage, as the program does (the Game state then runs), with its camera.</summary>
		private static Game StartStage()
		{
			var game = new Game();
			game.EnterScene("ClassicStage1_1");
			Assert.True(game.StepUntil(() => GameManager.GameInstance.State == GameStateType.Game), game.Output);
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.transform.position = new Vector3(0f, 0f, -10f);
			camera.AddComponent<Camera>();
			camera.AddComponent<GameCamera>();
			return game;
		}

		private static Player SpawnPlayer(Vector3 position)
		{
			Player player = Spawn<Player>("Player", position, "Player", 10, EntityType.Grey, prefab =>
			{
				prefab.AddComponent<InputHandler_InControl>();
				Game.Set(prefab.AddComponent<ActorRecordsTallier>(), "actor", prefab.GetComponent<Player>());
			});
			// As PlayerManager joins a player: its info with a pad, the pad on its input handler, then the player.
			var pad = new InControl.InputDevice("pad");
			InControl.InputManager.AttachDevice(pad);
			PlayerProvider players = ServiceLocator<PlayerProvider>.GetService();
			players.CreatePlayerInfo(0, pad);
			player.GetComponent<InputHandler_InControl>().SetInputDevice(pad);
			players.SetPlayer(0, player);
			return player;
		}

		/// <summary>A pickup that the characters' layers collect, appearing on the ground.</summary>
		private static T SpawnPickup<T>(string name, Vector3 position) where T : Pickup
		{
			T pickup = Spawn<T>(name, position, "Untagged", 1, extra: prefab => Game.Set(prefab.GetComponent<T>(), "collectMask", (LayerMask)Masks.Character));
			pickup.EnterStage(EnterStageType.Appear);
			return pickup;
		}

		/// <summary>A special that, once engaged, plays for ten frames and then disables itself.</summary>
		private class ShortSpecial : Special
		{
			private int frames;
			protected override void AwakeSetup() { }
			protected override void m_Update(float deltaTime) { if (--frames <= 0) { enabled = false; } }
			protected override void Enable() { frames = 10; }
			protected override void Disable() { }
			public override void Engage() { base.Engage(); enabled = true; }
		}

		/// <summary>A sprite animation of the given type with blank sprites, at the default rate.</summary>
		private static AnimationTemplate Animation(AnimationTriggerType type, int sprites)
		{
			AnimationTemplate animation = ScriptableObject.CreateInstance<AnimationTemplate>();
			animation.type = type;
			animation.sprites = new Sprite[sprites];
			animation.triggers = new AnimationTrigger[0];
			return animation;
		}

		/// <summary>A prefab as a scene would hold it, then its live instance.</summary>
		private static T Spawn<T>(string name, Vector3 position, string tag, int health, EntityType type = EntityType.None,
			Action<GameObject> extra = null) where T : Actor
		{
			T actor = Game.ActorPrefab<T>(name, tag, health);
			GameObject prefab = actor.gameObject;
			prefab.transform.position = position;
			if (actor is NPC) prefab.AddComponent<TargetSystem_Enemy>();
			Game.Set(actor, "entityType", type);
			extra?.Invoke(prefab);
			return UnityEngine.Object.Instantiate(actor);
		}

	}
}
