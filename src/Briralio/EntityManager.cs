/*
 * Keeps the global registry of live entities and drives their per-frame updates. New entities are
 * staged with EnqueueObserver and move into the sorted registry one per update call, so spawning
 * many at once spreads registration over several frames. The lookup methods scan the registry
 * linearly and initialise the singleton on demand. The update methods and console commands do
 * nothing until the singleton exists. RemoveObserver takes an entity out of the registry only.
 */
using CUDLR;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;

namespace Briralio
{
    /// <summary>
    /// Compares ParticleType values directly, giving any dictionary or set keyed by that enum an
    /// explicit equality and hash.
    /// </summary>
    public class ParticleTypeComparer : IEqualityComparer<ParticleType>
    {
        public bool Equals(ParticleType i1, ParticleType i2)
        {
            return i1 == i2;
        }

        public int GetHashCode(ParticleType i)
        {
            return i.GetHashCode();
        }
    }

    public class EntityManager : PersistentSingleton<EntityManager>
    {
        private const string LOG_TAG = "EntityManager";
        /// <summary>
        /// Staging list for entities waiting to join the registry; EnqueueObserver adds to it and
        /// HandleRegistrationQueue drains it.
        /// </summary>
        private static List<Entity> registrationQueue = new List<Entity>();
        /// <summary>
        /// The registry, re-sorted by Entity's own ordering after every addition; m_Observers
        /// exposes this same list.
        /// </summary>
        private static List<Entity> entities = new List<Entity>();
        public EntityManager()
        {
            // The logger is a static field initialised before this constructor runs, so
            // constructing the manager switches the shared entity logger off until something
            // re-enables it.
            m_EntityLogger.logEnabled = false; // Off by default
        }

        public static List<Entity> m_Observers { get { return entities; } }
        /// <summary>
        /// Reports zero until the singleton is initialised, which keeps the update loops from
        /// touching the list before then.
        /// </summary>
        public static int Count { get { return Singleton<EntityManager>.IsInited ? m_Observers.Count : 0; } }

        protected override void AwakeSetup()
        {
            base.AwakeSetup();
        }
        protected override void Destroy()
        {
        }

        public static void m_Update(float deltaTime)
        {
            if (!Singleton<EntityManager>.IsInited)
                return;

            // Entities that are ready get the real delta; the rest are skipped this frame.
            for (int i = 0; i < Count; ++i)
                if(m_Observers[i].IsReadyForUpdate)
                    m_Observers[i].m_Update(deltaTime);
            HandleRegistrationQueue();
        }

        public static void m_PlayersUpdate(float deltaTime)
        {
            if (!Singleton<EntityManager>.IsInited)
                return;

            // The else binds to the combined test. A player that is not ready, and every
            // non-player, still has m_Update called, but with zero elapsed time.
            for (int i = 0; i < Count; ++i)
                if (m_Observers[i].IsPlayer && m_Observers[i].IsReadyForUpdate)
                    m_Observers[i].m_Update(deltaTime);
                else
                    m_Observers[i].m_Update(0);
            HandleRegistrationQueue();
        }

        private static void HandleRegistrationQueue()
        {
            // Only one staged entity joins per call. An entity destroyed while waiting fails the
            // Unity null check and is dropped.
            if (registrationQueue.Count > 0)
            {
                Entity e = registrationQueue.Pop();
                if (e)
                    AddObserver(e);
            }
        }

        public static Actor GetClosestVulnerablePlayer(Vector2 refPoint)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            Actor closest = null;
            float closestMag = float.MaxValue;
            // Compares squared distances, so no square roots are needed. The strict > means the
            // earlier entity in the list wins a tie, and the result stays null when no player is
            // vulnerable.
            for (int i = 0; i < entities.Count; ++i)
            {
                if (!entities[i].IsPlayer || !(entities[i] as Actor).IsInVulnerableState())
                    continue;

                float magSqr = (refPoint - entities[i].Position).sqrMagnitude;
                if (closestMag > magSqr)
                {
                    closest = entities[i] as Actor;
                    closestMag = magSqr;
                }
            }
            return closest;
        }

        public static Actor GetClosestVulnerableFreePlayer(Vector2 refPoint)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            Actor closest = null;
            float closestMag = float.MaxValue;
            for (int i = 0; i < entities.Count; ++i)
            {
                // A player must also have a free attacker side, checked through its Prop view,
                // before its vulnerability and distance are considered.
                if (!entities[i].IsPlayer || !(entities[i] as Prop).HasFreeAttackerSide() || !(entities[i] as Actor).IsInVulnerableState())
                    continue;

                float magSqr = (refPoint - entities[i].Position).sqrMagnitude;
                if (closestMag > magSqr)
                {
                    closest = entities[i] as Actor;
                    closestMag = magSqr;
                }
            }
            return closest;
        }

        /// <summary>
        /// Unlike the player searches, this one also requires IsInView, so off-screen actors never
        /// count.
        /// </summary>
        public static Actor GetClosestVulnerableNonPlayer(Vector2 refPoint)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            Actor closest = null;
            float closestMag = float.MaxValue;
            for (int i = 0; i < entities.Count; ++i)
            {
                // Skips pickups, carryables, kickables and Boomshroom. Non-Actor entities are
                // skipped as well, so only actors can win as the closest.
                if (entities[i].IsPlayer || !entities[i].IsInView || entities[i] is Pickup || entities[i] is Heftable
                    || entities[i] is Kickable || entities[i] is Boomshroom ||
                    !(entities[i] is Actor) || !(entities[i] as Actor).IsInVulnerableState()
                    )
                    continue;

                float magSqr = (refPoint - entities[i].Position).sqrMagnitude;
                if (closestMag > magSqr)
                {
                    closest = entities[i] as Actor;
                    closestMag = magSqr;
                }
            }
            return closest;
        }

        public static Entity GetEntityByGameObject(GameObject go)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].gameObject != go)
                    continue;
                return entities[i];
            }
            return null;
        }

        public static Entity GetEntityByTransform(Transform t)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].transform != t)
                    continue;
                return entities[i];
            }
            return null;
        }

        public static Entity GetEntityByID(int id)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].m_ID != id)
                    continue;
                return entities[i];
            }
            return null;
        }

        public static Entity GetEntityByCollider(Collider2D col)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            // Matches on the collider's own GameObject, so a collider on a child object of an
            // entity does not find that entity; GetEntityByColliderInChildren handles that case.
            GameObject go = col.gameObject;
            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].gameObject != go)
                    continue;
                return entities[i];
            }
            return null;
        }

        public static Actor GetActorByCollider(Collider2D col)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            GameObject go = col.gameObject;
            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].gameObject != go)
                    continue;
                // A match that is not an Actor does not end the search; the loop continues in case
                // a later entity shares the same GameObject.
                if (entities[i] is Actor)
                    return entities[i] as Actor;
            }
            return null;
        }

        public static Entity GetEntityByColliderInChildren(Collider2D col)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            Transform t = col.transform;
            // Scans backwards. When both a parent entity and a nested child entity contain the
            // collider's transform, the one later in the sorted list is returned.
            for (int i = entities.Count - 1; i >= 0; --i)
            {
                if (t != entities[i].transform && !t.IsChildOf(entities[i].transform))
                    continue;
                return entities[i];
            }
            return null;
        }

        public static Entity GetEntityByObject(UnityEngine.Object o)
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            // Returns a result only when o is an Entity that is in the registry; any other object,
            // or an unregistered entity, yields null.
            Entity playerTargetEntity = o as Entity;
            for (int i = 0; i < entities.Count; ++i)
            {
                if (!(o is Entity) || entities[i] != playerTargetEntity)
                    continue;
                return entities[i];
            }
            return null;
        }

        public static T GetEntity<T>(bool inView = true) where T : Entity
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            for (int i = 0; i < entities.Count; ++i)
            {
                // With inView true, off-screen entities are ignored. The first remaining entity of
                // type T in sorted order is returned, or null when none matches.
                if (inView && !entities[i].IsInView)
                    continue;
                if (!(entities[i] is T))
                    continue;
                return entities[i] as T;
            }
            return default(T);
        }

        public static T GetClosestEntity<T>(Entity compare, bool inView = true) where T : Entity
        {
            if (!Singleton<EntityManager>.IsInited)
                Singleton<EntityManager>.Init();

            T closest = default(T); Vector2 diff; float lastMag = float.MaxValue;
            for (int i = 0; i < entities.Count; ++i)
            {
                if (inView && !entities[i].IsInView)
                    continue;
                // Dead entities are skipped. Ties keep the earlier entity: two candidates 3 units
                // away both give sqrMagnitude 9, and the first stays closest. compare itself is
                // not excluded, so if it is a live T it wins at distance zero.
                if (!(entities[i] is T) || !entities[i].IsAlive)
                    continue;
                diff = (entities[i].Position - compare.Position);
                if (lastMag > diff.sqrMagnitude)
                {
                    lastMag = diff.sqrMagnitude;
                    closest = entities[i] as T;
                }
            }
            return closest;
        }

        public static void EnqueueObserver(Entity e)
        {
            // Ignores entities already registered or already staged, so repeated calls cannot
            // create a duplicate entry.
            if (entities.Contains(e) || registrationQueue.Contains(e))
                return;

            // Players are appended to the end of the staging list and other entities are inserted
            // at the front. Which group registers first therefore depends on which end Pop takes
            // from.
            if (e.IsPlayer)
                registrationQueue.Add(e);
            else
                registrationQueue.Insert(0, e);
        }

        public static void RemoveObserver(Entity e)
        {
            if (entities.Remove(e))
                m_EntityLogger.Log(LOG_TAG, $"Removing observer {e.name}...");
        }

        private static void AddObserver(Entity e)
        {
            if (entities.Contains(e))
                return;
            m_EntityLogger.Log(LOG_TAG, $"Adding observer {e.name}...");
            entities.Add(e);
            // Sorting after each insertion keeps entities in Entity's defined order, which sets
            // both the update order and the precedence of the backward search.
            entities.Sort(); // Make sure layers are in order
        }

        [Command("print entities", "prints list of current game entities", true)]
        public static void PrintEntities()
        {
            if (!Singleton<EntityManager>.IsInited)
                return;

            if (Count == 0)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("Entity List: ").Append(entities.Count);
            foreach (Entity e in entities)
            {
                // A destroyed entity still in the list fails Unity's null check and is printed as
                // NULL!!!.
                if (!e)
                    sb.Append("\nNULL!!!");
                else
                    sb.Append(string.Format("\n{0}: <i>{1}</i>", e.m_ID, e.name));
            }
            Debug.Log(sb);
        }

        [Command("kill all", "kills all enemies/non-player actors", true)]
        public static void KillEnemies()
        {
            if (!Singleton<EntityManager>.IsInited)
                return;

            for (int i = 0; i < Count; ++i)
            {
                // Players, jukeboxes and non-actors are spared; every other actor takes a hit of
                // int.MaxValue damage typed as Cheat.
                if (entities[i].IsPlayer || entities[i] is Jukebox || !(entities[i] is Actor))
                    continue;
                ((Actor)entities[i]).Hit(new DamageInfo(null, ((Actor)entities[i]), int.MaxValue, DamageType.Cheat));
            }
        }

        /// <summary>
        /// Wraps Unity's default logger so that entity logging can be switched on or off on its own
        /// through logEnabled.
        /// </summary>
        protected static ILogger m_EntityLogger = new Logger(Debug.unityLogger);
    }
}
