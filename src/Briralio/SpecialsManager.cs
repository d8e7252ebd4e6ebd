/*
 * Turns special-begin events into queued special runs and plays them one at a time through a
 * two-state FSM. Setup creates one disabled instance per special type under this object. Each
 * begin picks a type from the player's element and power, with enemy users always mapped to
 * falling hooligans. It plays the element effect and sound at the view centre and enqueues a
 * SpecialInfo. Update pushes the special state, which dequeues and engages the special. While the
 * special runs, it shakes the camera and spawns particles. When it finishes, damage is applied to
 * the opposing side.
 */
using UnityEngine;
using Briralio;
using System.Collections.Generic;

namespace Briralio {
	public class SpecialsManager : Singleton<SpecialsManager> {
		[Header("Fire")]
		[SerializeField] private Special firefliesPrefab;
		[SerializeField] private Special dragonflyPrefab;
		[Header("Water")]
		[SerializeField] private Special fallingFishPrefab;
		[SerializeField] private Special fallingWhalePrefab;
		[Header("Earth")]
		[SerializeField] private Special dungBeetlePrefab;
		[Header("Enemy")]
		[SerializeField] private Special fallingHooligansSpecial;
		[Space]
		[SerializeField] private Special nonePrefab;

		/// <summary>
		/// Holds one instance per SpecialType; Dictionary.Add throws on a duplicate key, and each
		/// type is added once.
		/// </summary>
		private Dictionary<SpecialType, Special> specialsLookup;
		private Queue<SpecialInfo> queuedSpecials;

		private FSM<float> fsm;
		private FSMState<float> idleState;
		private FSMState<float> specialState;

		/// <summary>
		/// A struct; calling Engage and Clear directly on this field changes the field itself, and
		/// after Clear its null special makes HasActiveSpecial read false unless more specials are
		/// queued.
		/// </summary>
		private SpecialInfo activeSpecialInfo;

		private float shakeEventTimer;
		private const float SHAKE_INTERVALS = 0.5F;

		protected override void AwakeSetup() {
			queuedSpecials = new Queue<SpecialInfo>();
			SetupFSM();
			SetupSpecials();

			EventManager.AddGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
		}
		protected override void Destroy() {
			EventManager.RemoveGlobalListener<SpecialBeginEvent>(HandleOnSpecialBegin);
		}
		private void SetupFSM() {
			fsm = new FSM<float>();
			idleState = new FSMState<float>(IdleState);
			specialState = new FSMState<float>(SpecialState, SpecialState_Enter, SpecialState_Exit);
			fsm.PushState(idleState);
		}
		private void SetupSpecials() {
			specialsLookup = new Dictionary<SpecialType, Special>();
			SetupSpecial(SpecialType.Fireflies, firefliesPrefab);
			SetupSpecial(SpecialType.Dragonfly, dragonflyPrefab);
			SetupSpecial(SpecialType.FallingFish, fallingFishPrefab);
			SetupSpecial(SpecialType.FallingWhale, fallingWhalePrefab);
			SetupSpecial(SpecialType.Dungbeetle, dungBeetlePrefab);
			SetupSpecial(SpecialType.FallingHooligans, fallingHooligansSpecial);
			SetupSpecial(SpecialType.None, nonePrefab);
		}
		private void SetupSpecial(SpecialType type, Special prefab) {
			Special special = Instantiate(prefab, transform);
			// Instances stay disabled until engaged; SpecialState treats an instance turning
			// itself off as the end of that special.
			special.enabled = false;
			specialsLookup.Add(type, special);
		}
		private void Update() {
			// While anything is queued and no special is active, the special state is pushed and
			// the FSM is not ticked that frame. An active special keeps ticking while others wait,
			// so it ends and the next queued one follows.
			if(queuedSpecials.Count > 0) {
				if(fsm.Peek() != specialState) {
					fsm.PushState(specialState);
					return;
				}
			}
			fsm.m_Update(Time.unscaledDeltaTime);
		}

		#region States
		private void IdleState(float deltaTime) {
		}
		private void SpecialState_Enter() {
			// Update pushes this state only while the queue holds an item.
			activeSpecialInfo = queuedSpecials.Dequeue();
			activeSpecialInfo.Engage();
		}
		private void SpecialState(float deltaTime) {
			if(shakeEventTimer <= 0F) {
				// The timer starts at 0, so the first tick shakes at once, and each later shake
				// comes after 0.4 to 0.6 seconds.
				shakeEventTimer = SHAKE_INTERVALS + Random.Range(-0.1F, 0.1F);
				EventManager.QueueGlobalEvent(new CameraShakeEvent(this, GameCamera.Position, 0.1F, 0.4F, true));
			} else {
				shakeEventTimer -= deltaTime;
			}

			// Each tick spawns one particle at a random x along the bottom edge of the camera
			// view.
			ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(activeSpecialInfo.m_ParticleType, (Vector2)GameCamera.m_Camera.ViewportToWorldPoint(new Vector3(Random.Range(0F, 1F), 0F, GameCamera.m_Camera.nearClipPlane)), 1, false);

			// The special ends when its info was cleared or its instance disabled itself; leaving
			// this state runs SpecialState_Exit.
			if(activeSpecialInfo.IsCleared() || !activeSpecialInfo.special.enabled) {
				fsm.PopState(1);
			}
		}
		private void SpecialState_Exit() {
			// Damage is dealt before Clear, because Clear nulls the user and special that the
			// damage values come from.
			ApplyDamage(activeSpecialInfo.user, activeSpecialInfo.Damage, activeSpecialInfo.m_DamageType);
			activeSpecialInfo.Clear();
		}
		#endregion

		private void HandleOnSpecialBegin(SpecialBeginEvent e) {
			// Convert element type to special type
			SpecialType specialType = SpecialType.None;
			ElementalAffinityType elementType = ElementalAffinityType.None;
			if(e.Target.IsPlayer) {
				elementType = PlayerManager.GetPlayerInfo(e.Target).elementType;
				// Only player users carry an element; enemy users leave it as None, so the switch
				// below plays no element effect or sound for them.
				specialType = GetSpecialsType(elementType, e.Power);
			} else {
				specialType = SpecialType.FallingHooligans;
			}

			Vector3 pos = GameCamera.m_Camera.ViewportToWorldPoint(new Vector3(0.5F, 0.5F, GameCamera.m_Camera.nearClipPlane));
			Vector2 sfxPos = new Vector2(pos.x, pos.y);
			switch(elementType) {
				case ElementalAffinityType.Earth:
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.EarthElement, sfxPos);
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SpecialEarth);
				break;
				case ElementalAffinityType.Fire:
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.FireElement, sfxPos);
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SpecialFire);
				break;
				case ElementalAffinityType.Water:
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.WaterElement, sfxPos);
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SpecialWater);
				break;
				case ElementalAffinityType.Air:
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.AirElement, sfxPos);
				ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SpecialAir);
				break;
				default: break;
			}
			// Enqueue actual special routine
			Special spec;
			if(specialsLookup.TryGetValue(specialType, out spec)) {
				EnqueueSpecial(e.Target, spec, e.Power);
			}
		}
		private void EnqueueSpecial(Actor user, Special special, int power) {
			queuedSpecials.Enqueue(new SpecialInfo(user, special, power));
		}
		private void ApplyDamage(Actor user, int damage, DamageType type) {
			// A player user hits every non-player actor; any other user hits player actors.
			// Entities that are not actors or are not vulnerable to specials are skipped.
			List<Entity> enemies = EntityManager.m_Observers;

			if(user.IsPlayer) {
				for(int i = enemies.Count - 1; i >= 0; i--) {
					if(!enemies[i].IsVulnerableToSpecials() || !(enemies[i] is Actor) || (enemies[i] as Actor).IsPlayer) {
						continue;
					}

					(enemies[i] as Prop).Hit(new DamageInfo(user, enemies[i] as Actor, damage, type, true));
				}
			} else {
				for(int i = enemies.Count - 1; i >= 0; i--) {
					if(!enemies[i].IsVulnerableToSpecials() || !(enemies[i] is Actor) || !(enemies[i] as Actor).IsPlayer) {
						continue;
					}

					(enemies[i] as Prop).Hit(new DamageInfo(user, enemies[i] as Actor, damage, type, true));
				}
			}
		}
		/// <summary>
		/// Water at strength 3 gives the whale, and any other strength gives fish. Fire at 3 or 4
		/// gives the dragonfly, and otherwise fireflies. Earth always gives the dung beetle. Any
		/// other element gives None, which still maps to the registered none instance.
		/// </summary>
		private SpecialType GetSpecialsType(ElementalAffinityType type, int strength = 1) {
			switch(type) {
				case ElementalAffinityType.Water:
				switch(strength) {
					case 3: return SpecialType.FallingWhale;

					case 2:
					default: return SpecialType.FallingFish;
				}
				case ElementalAffinityType.Fire:
				switch(strength) {
					case 3:
					case 4: return SpecialType.Dragonfly;

					case 1:
					case 2:
					default: return SpecialType.Fireflies;
				}
				case ElementalAffinityType.Earth: return SpecialType.Dungbeetle;
			}

			return SpecialType.None;
		}

		#region Struct type: SpecialInfo
		/// <summary>
		/// Per-run data for one queued special: the user, the special instance and the power, with
		/// particle type, damage type and damage read through the instance.
		/// </summary>
		internal struct SpecialInfo {
			public int power;

			internal SpecialInfo(Actor user, Special special, int power) : this() {
				this.user = user;
				this.special = special;
				this.power = power;
			}
			public Actor user { get; private set; }
			public Special special { get; private set; }
			public ParticleType m_ParticleType {
				get {
					return special.m_ParticleType;
				}
			}
			public DamageType m_DamageType {
				get {
					return special.m_DamageType;
				}
			}
			public int Damage {
				get {
					// For example, a special with base damage 20 used at power 3 deals 20 + 30 =
					// 50.
					return special.Damage + (power * 10);
				}
			}
			public bool IsCleared() {
				// A default or cleared info has a null user, which counts as cleared.
				return user == null;
			}
			public void Clear() {
				user = null;
				special = null;
				power = 0;
			}
			public void Engage() {
				special.Engage();
			}
		}
		#endregion

		#region Public static property functions
		public static bool HasActiveSpecial {
			get {
				// True while a special runs or is waiting in the queue; the Unity object test on
				// special is false once Clear has nulled it.
				return Singleton<SpecialsManager>.IsInited && (Singleton<SpecialsManager>.instance.activeSpecialInfo.special || Singleton<SpecialsManager>.instance.queuedSpecials.Count > 0);
			}
		}
		public static Actor ActiveSpecialUser {
			get {
				return Singleton<SpecialsManager>.IsInited? Singleton<SpecialsManager>.instance.activeSpecialInfo.user : null;
			}
		}
		#endregion
	}
}
