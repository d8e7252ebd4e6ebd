using System.Collections.Generic;
using System.Collections;
using CUDLR;
using UnityEngine;

namespace Briralio
{
    // the battle area takes a set of enemies and brings them all into the same space, 
    // keeping track of them until they die through events
    // this is a companion to the BattleManager, which is used to communicate battle area 
    // states to the rest of the game --- 

    // note: battle areas use events to keep track of enemies' lifetimes; death events only tell
    // us there is one less enemy, but the battle area doesn't know if that was in this area or
    // another. as such, two battle areas should not be active at the same time if their enemies 
    // can overlap! this leads to things like double entry/cooldown events

    public class BattleArea : MonoBehaviour
    {
        [Space][SerializeField] protected BattleWaveData[] battleWaves = null;
        [Space][SerializeField] private float initialDelay = 1f;
        [Space][SerializeField] private MusicType musicType = MusicType.silent;

        protected BattleAreaState state = BattleAreaState.Idle;

        protected Collider2D entryCollider = null;
        protected List<Actor> enemies = new List<Actor>();
        private Dictionary<BattleWaveData, List<Actor>> enemyLookup = new Dictionary<BattleWaveData, List<Actor>>();

        protected HashSet<Prop> aliveEnemies = new HashSet<Prop>();
        protected Queue<BattleWaveData> waveQueue = new Queue<BattleWaveData>();
        private List<Actor> waitingActors = new List<Actor>();

        protected int EnemiesLeft { get; set; } = 0;
        const float CAMERA_CONTAINED_BOUNDS_MULTIPLIER = 0.5f; // all enemies must be within this portion of battle area bounds before they unlock
        const float BATTLE_END_DELAY = 0.1f;
        const string PLAYER_TAG = "Player";
        const string CAMERA_MAIN_TAG = "MainCamera";

        // getters
        public BattleAreaState State { get { return state; } }
        /// <summary>
        /// Flattens the transform to 2D; spawn offsets are added to this point.
        /// </summary>
        internal Vector2 Position { get { return new Vector2(transform.position.x, transform.position.y); } }
        /// <summary>
        /// Cached once in Awake, so moving or resizing the collider later does not change the
        /// area's extents.
        /// </summary>
        public Bounds m_Bounds { get; private set; }
        public BattleWaveData[] Waves { get { return battleWaves; } }
        public Vector2 XRange { get { return new Vector2(transform.position.x - m_Bounds.extents.x, transform.position.x + m_Bounds.extents.x); } }
        public Vector2 YRange { get { return new Vector2(transform.position.y - m_Bounds.extents.y, transform.position.y + m_Bounds.extents.y); } }

        void Awake()
        {
            // Subscribes before anything else so deaths are counted even while this area is idle.
            SubscribeLifetimeEvents(true);

            entryCollider = GetComponent<Collider2D>();
            m_Bounds = entryCollider.bounds;

            aliveEnemies = new HashSet<Prop>();
            waveQueue = new Queue<BattleWaveData>();
            waitingActors = new List<Actor>();
            enemyLookup = new Dictionary<BattleWaveData, List<Actor>>();
            enemies = new List<Actor>();

            // Every wave gets its own actor list, keyed by the wave asset; the same asset listed
            // twice would throw on the duplicate key.
            for (int i = 0; i < battleWaves.Length; ++i)
            {
                enemyLookup.Add(battleWaves[i], new List<Actor>());
                waveQueue.Enqueue(battleWaves[i]);
            }

            AwakeSetup();
        }

        /// <summary>
        /// Runs once the base lookup and queue are filled, so subclasses can count on them.
        /// </summary>
        protected virtual void AwakeSetup() { }

        void Start()
        {
            BattleManager.AddPossibleBattleArea(this); // manager subscribes to this area's lifetime
        }

        void OnDestroy()
        {
            BattleManager.RemovePossibleBattleArea(this);
            SubscribeLifetimeEvents(false);
        }

        private void SubscribeLifetimeEvents(bool value)
        {
            if (value)
            {
                EventManager.AddGlobalListener<BattleAreaEndEvent>(HandleOnBattleAreaEnd);
                EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
                EventManager.AddGlobalListener<ExitStageEvent>(HandleOnExitStage);
            }
            else
            {
                EventManager.RemoveGlobalListener<BattleAreaEndEvent>(HandleOnBattleAreaEnd);
                EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
                EventManager.RemoveGlobalListener<ExitStageEvent>(HandleOnExitStage);
            }
        }

        void OnTriggerEnter2D(Collider2D other) { TriggerEnter(other); }

        protected virtual void TriggerEnter(Collider2D other)
        {  
            // Only the main camera's trigger starts the area; the player and other colliders are
            // ignored.
            if (other.CompareTag(CAMERA_MAIN_TAG)) { Enqueue(); }
        }

        // See also: BattleManager
        public BattleAreaState Process()
        {
            // Moves from Queueing to Active only once the BattleManager is ready, so this is
            // polled until then.
            if (BattleManager.IsInited && state == BattleAreaState.Queueing) { Begin(); }
            // When every living enemy is a waiter, those waiters are released, so an area cannot
            // stall on enemies that wait for the battle to clear.
            if (IsOnlyWaiters()) { ClearWaitingQueue(); }

            return state;
        }

        // first state, area is queued to become the BattleManager's active area
        private void Enqueue()
        {
            // Only an idle area can queue, which stops a second camera entry from queueing it
            // again.
            if (state != BattleAreaState.Idle) { return; }
            state = BattleAreaState.Queueing;
            // The collider is switched off so the trigger cannot fire again.
            entryCollider.enabled = false;

            EventManager.QueueGlobalEvent(new BattleAreaQueryEvent(this, this, 0f));
        }

        // second state, area is being engaged by BattleManager
        protected void Begin()
        {
            state = BattleAreaState.Active;

            if (musicType != MusicType.silent)
            {
                ServiceLocator<MusicProvider>.GetService().EnqueueMusic(musicType, 1f, 1f);
            }

            // unfortunately this is where the area actually engages its enemies
            EventManager.QueueGlobalEvent(new BattleAreaBeginEvent(this, this, initialDelay));
            // Drops any spawn or cleanup routine already running before spawning restarts.
            StopAllCoroutines();
            StartCoroutine(SpawnLoop());
        }

        // final state, enemies are killed and battle area goes idle
        protected virtual void End()
        {
            // Guards against a second end event when End runs more than once.
            if (state != BattleAreaState.Active) { return; }
            state = BattleAreaState.Finished;

            EventManager.QueueGlobalEvent(new BattleAreaEndEvent(this, this, BATTLE_END_DELAY));
        }

        // check for deaths. even we don't have an enemy, BattleManager might, so always scan.
        private void HandleOnDeath(DeathEvent e)
        {
            // The count only drops when the victim was tracked here, so deaths from other areas do
            // not lower EnemiesLeft.
            if (!(e.Victim is Actor)) { return; }
            if (aliveEnemies.Remove(e.Victim)) { --EnemiesLeft; }   // zero check happens in the spawn loop
        }

        private void HandleOnExitStage(ExitStageEvent e)
        {
            if (!(e.Victim is Actor)) { return; }
            if (aliveEnemies.Remove(e.Victim)) { --EnemiesLeft; }   // zero check happens in the spawn loop
        }

        private void HandleOnBattleAreaEnd(BattleAreaEndEvent e)
        {
            if (e.Area == this)
            {
                StopAllCoroutines();
                StartCoroutine(CleanupLoop());
            }
        }

        /// <summary>
        /// Create instantiates new actors; Recycle reuses the ones stored for each wave at the same
        /// spawn index, so a recycled wave needs its actors made in an earlier Create pass.
        /// </summary>
        protected IEnumerator SpawnLoop(SetupMethod method = SetupMethod.Create)
        {
            yield return YieldUtility.Get(initialDelay);

            while (waveQueue.Count > 0)
            {
                // Each wave waits until the last one is cleared, including its waiters.
                while (EnemiesLeft > 0) { yield return null; } // don't spawn two waves together
                BattleWaveData data = waveQueue.Dequeue();

                // wait for camera if this is a default wave
                if (data.m_WaveType == WaveType.Default)
                {
                    // Default waves hold until the camera reaches the area's trigger point; other
                    // wave types spawn at once.
                    while (!IsCameraWithinActivationRange()) { yield return null; }
                }

                for (int i = 0; i < data.m_SpawnInfos.Length; ++i)
                {
                    if (!data.m_SpawnInfos[i].idEvent.IsNullOrEmpty()) 
                    { 
                        EventManager.QueueGlobalEvent(new IdEvent(this, data.m_SpawnInfos[i].idEvent)); 
                    }

                    // if wave data is of special type, create and execute a specialized handler
                    if (data is CannonFireWaveData)
                    {
                        // Cannon waves fire the ship at each spawn position and add no enemies, so
                        // they never hold up the next wave.
                        FindObjectOfType<Ship>().Fire(transform.TransformPoint(data.m_SpawnInfos[i].startPos), i);
                    }
                    else
                    {
                        if (method == SetupMethod.Create) { SetupActor(data, i); }
                        else if (method == SetupMethod.Recycle) { RecycleActor(data, i); }
                    }

                    yield return YieldUtility.Get(data.m_SpawnInfos[i].spawnCooldown);
                }
            }

            // The area ends only after the queue is empty and the last wave is dead.
            while (EnemiesLeft > 0) { yield return null; }
            End();
        }

        IEnumerator CleanupLoop()
        {
            // Waits for the frame to end so the end event's handlers finish before actors are
            // destroyed.
            yield return YieldUtility.EndOfFrame;

            // Walks backwards so RemoveAt leaves the indexes still to visit unchanged, and
            // destroys one actor per frame.
            for (int i = enemies.Count - 1; i >= 0; --i)
            {
                Actor a = enemies[i];

                // inform possible observers of this area's change's
                if (aliveEnemies.Remove(a))
                {
                    // Living enemies get a hide event so health displays are taken down before the
                    // actor goes.
                    EventManager.RaiseGlobalEvent(new BossAppearEvent(this, a, false, 0f));
                }

                Destroy(a.gameObject);
                enemies.RemoveAt(i);

                yield return null;
            }
        }

        private void SetupActor(BattleWaveData data, int i)
        {
            // instantiates and initializes actor
            Actor actor = Instantiate(data.m_SpawnInfos[i].actor);
            // Waiting actors are held back until only waiters are left alive.
            if (data.m_SpawnInfos[i].enterType == EnterStageType.WaitForBattleClear) { waitingActors.Add(actor); }
            actor.transform.position = Position + data.m_SpawnInfos[i].startPos;
            actor.EnterStage(data.m_SpawnInfos[i].enterType);
            // Faces the actor toward the camera's side.
            actor.UpdateSpriteFlip(GameCamera.m_Camera.transform.position.x - actor.Position.x);

            // updates the area's knowledge of currently fighting enemies
            ++EnemiesLeft;
            enemyLookup[data].Add(actor);
            enemies.Add(actor);
            aliveEnemies.Add(actor);

            if (data.m_SpawnInfos[i].showHealth)
            {
                EventManager.QueueGlobalEvent(new BossAppearEvent(this, actor, true, 0f));
            }
        }

        private void RecycleActor(BattleWaveData data, int i)
        {
            // Index i is the actor created for spawn info i in the wave's first pass.
            Actor actor = enemyLookup[data][i];
            actor.SetDefaultState(ActionType.EntranceQueue);
            actor.Revive_Discrete();
            actor.RevertToDefaultState(true);

            if (data.m_SpawnInfos[i].enterType == EnterStageType.WaitForBattleClear) { waitingActors.Add(actor); }
            actor.transform.position = Position + data.m_SpawnInfos[i].startPos;
            actor.EnterStage(data.m_SpawnInfos[i].enterType);
            actor.UpdateSpriteFlip(GameCamera.m_Camera.transform.position.x - actor.Position.x);

            aliveEnemies.Add(actor);
            EnemiesLeft++;
        }

        private bool IsOnlyWaiters()
        {
            for (int i = 0; i < enemies.Count; ++i)
            {
                if (!enemies[i].IsAlive || waitingActors.Contains(enemies[i])) { continue; }
                return false;
            }

            return true;
        }

        private void ClearWaitingQueue()
        {
            while (waitingActors.Count > 0)
            {
                Actor actor = waitingActors[0];
                if (actor.IsInState(ActionType.WaitForBattleClear)) { actor.EnterStage(EnterStageType.Appear); }
                waitingActors.RemoveAt(0);
            }
        }

        private Color GetStateColor()
        {
            switch (state)
            {
                case BattleAreaState.Queueing: { return Color.yellow; }
                case BattleAreaState.Active: { return Color.red; }
                case BattleAreaState.Finished: { return Color.green; }
                default: { return Color.clear; }
            }
        }

        internal bool IsCameraWithinActivationRange()
        {
            // The check is on x only: the camera must pass the area's centre minus half its
            // extent, e.g. centre 20 and extent 8 unlock at x 16.
            return GameCamera.Position.x >= transform.position.x - m_Bounds.extents.x * CAMERA_CONTAINED_BOUNDS_MULTIPLIER;
        }

        /// <summary>
        /// Debug console command that makes every NPC in the scene appear, whatever area it belongs
        /// to.
        /// </summary>
        [CUDLR.Command("appear", "force npcs in entrance queues to appear", true)]
        public static void ForceAppear()
        {
            NPC[] npcs = FindObjectsOfType<NPC>();
            foreach (NPC npc in npcs) { npc.EnterStage(EnterStageType.Appear); }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = GetStateColor();
            Gizmos.DrawWireCube(transform.position, Vector3.one * 0.25f);

            if (battleWaves == null) { return; }

            // draw an indicator line showing spawn paths for all waves processed by this area
            for (int i = 0; i < battleWaves.Length; i++)
            {
                for (int j = 0; j < battleWaves[i].m_SpawnInfos.Length; j++)
                {
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawLine(transform.position, transform.TransformPoint(battleWaves[i].m_SpawnInfos[j].startPos));
                    Gizmos.DrawWireSphere(transform.TransformPoint(battleWaves[i].m_SpawnInfos[j].startPos), 0.25f);
                }
            }
        }

        protected enum SetupMethod { Create, Recycle };
    }
}
