/*
 * Spawns a fixed list of actors one by one after a delay, and raises OnDone once spawning has
 * finished and every spawned actor has died or left the stage. Execute starts the Loop coroutine.
 * Loop sets spawning, instantiates each SpawnInfo's actor next to this object and adds it to the
 * inherited spawns list. The death and exit-stage handlers remove actors from that list. OnDone
 * fires from whichever side finishes last: the end of Loop if the list is already empty, or the
 * handler that removes the final actor.
 */
using System.Collections;
using UnityEngine;

namespace Briralio
{
    public class ActorSpawner : Spawner<Actor>
    {
        [SerializeField] private SpawnInfo[] spawnInfos = null;
        [SerializeField] private float initialDelay = 1f;
        
        public event System.EventHandler OnDone;

        #region Methods

        private bool spawning = false;

        private void OnEnable()
        {
            // Listens from OnEnable and stops listening in OnDisable, so it subscribes again
            // when it is re-enabled.
            EventManager.AddGlobalListener<DeathEvent>(HandleOnDeath);
            EventManager.AddGlobalListener<ExitStageEvent>(HandleOnExitStage);
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            // Loop is stopped before it could clear the flag itself, so it is reset here.
            spawning = false;
            EventManager.RemoveGlobalListener<DeathEvent>(HandleOnDeath);
            EventManager.RemoveGlobalListener<ExitStageEvent>(HandleOnExitStage);
        }

        public override void Execute()
        {
            // Each call starts another Loop, which spawns the whole list again.
            StartCoroutine(Loop());
        }

        private void HandleOnDeath(DeathEvent e)
        {
            if (!(e.Victim is Actor)) { return; }
            // Only actors this spawner made count, so OnDone fires once spawning has finished and
            // the tracked list empties.
            if (spawns.Remove(e.Victim as Actor) && !spawning && Count <= 0) { OnDone.Fire(this, System.EventArgs.Empty); }
        }

        private void HandleOnExitStage(ExitStageEvent e)
        {
            if (!(e.Victim is Actor)) { return; }
            if (spawns.Remove(e.Victim as Actor) && !spawning && Count <= 0) { OnDone.Fire(this, System.EventArgs.Empty); }
        }

        IEnumerator Loop()
        {
            spawning = true;
            yield return YieldUtility.Get(initialDelay);

            for (int i = 0; i < spawnInfos.Length; ++i)
            {
                Actor actor = Instantiate(spawnInfos[i].actor);
                actor.EnterStage(spawnInfos[i].enterType);
                // Position drops z, so startPos is an offset from this object's x and y.
                actor.transform.position = Position + spawnInfos[i].startPos;
                spawns.Add(actor);

                yield return YieldUtility.Get(spawnInfos[i].spawnCooldown);
            }

            spawning = false;
            if (Count <= 0) { OnDone.Fire(this, System.EventArgs.Empty); }
        }

        private void OnDrawGizmos()
        {
            for (int i = 0; i < spawnInfos.Length; i++)
            {
                Gizmos.DrawWireSphere(spawnInfos[i].startPos, 0.1f);
            }
        }

        #endregion

        #region Properties

        private Vector2 Position { get { return new Vector2(transform.position.x, transform.position.y); } }

        #endregion
    }
}
