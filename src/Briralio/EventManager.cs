/*
 * Type-keyed global event bus. Listeners register per event class, RaiseGlobalEvent calls them at
 * once, and QueueGlobalEvent stamps an event with the current unscaled time and holds it in a
 * priority queue until m_Update finds its DispatchTime has been reached. Each typed listener is
 * wrapped in an untyped EventDelegate: delegateLookup remembers the wrapper so it can be removed
 * later, and delegates holds one multicast chain per event type. A static quit flag, set in
 * Destroy, makes every entry point return early from then on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Briralio
{
    public class EventManager : PersistentSingleton<EventManager>
    {
        [SerializeField]
        private bool shouldLimitQueueProcesing;
        [SerializeField]
        private float maxQueueProcessTime = 0.1f;


        #region delegates
#pragma warning disable RECS0016 // Delegate name should end with 'EventHandler' suffix
        public delegate void EventDelegate(IEvent e);
#pragma warning restore RECS0016 // Delegate name should end with 'EventHandler' suffix
        public delegate void EventDelegate<T>(T e) where T : IEvent;
        #endregion Delegates


        #region Fields
        /// <summary>
        /// Static, so it can still be checked after the instance is gone; once true, add, remove,
        /// raise and queue calls all return without touching the instance.
        /// </summary>
        private static bool isQuitting = false;
        private PriorityQueue<IEvent> eventQueue = new PriorityQueue<IEvent>();

        private Dictionary<Type, EventDelegate> delegates; // using types (instead of an enum) for design questions (i.e. the open/closed principle)
        /// <summary>
        /// Maps each caller's typed delegate to the wrapper built for it, so RemoveGlobalListener
        /// can subtract that exact wrapper instance from the chain.
        /// </summary>
        private Dictionary<Delegate, EventDelegate> delegateLookup;


        private const string LOG_TAG = "EVENT MANAGER";
        private static ILogger m_Logger = new Logger(Debug.unityLogger);
        #endregion Fields

        #region Getters
        public static float GetTime => Time.unscaledTime; // no timescale override
        public static float GetDeltaTime => Time.unscaledDeltaTime; // no timescale override

        /// <summary>
        /// Null until the singleton reports itself initialized.
        /// </summary>
        public static PriorityQueue<IEvent> m_EventQueue => IsInited ? instance.eventQueue : null;
        /// <summary>
        /// Created lazily on first access, and always read through instance.
        /// </summary>
        public static Dictionary<Type, EventDelegate> Delegates
        {
            get
            {
                if (instance.delegates == null) { instance.delegates = new Dictionary<Type, EventDelegate>(); }
                return instance.delegates;
            }
        }
        public static Dictionary<Delegate, EventDelegate> DelegateLookup
        {
            get
            {
                if (instance.delegateLookup == null) { instance.delegateLookup = new Dictionary<Delegate, EventDelegate>(); }
                return instance.delegateLookup;
            }
        }
        #endregion
        #region Setters
        #endregion Setters


        private EventManager()
        {
            // Logging starts off; IsLoggerEnabled also requires the singleton to be initialized.
            m_Logger.logEnabled = false;
        }
        protected override void AwakeSetup()
        {
            base.AwakeSetup();
        }
        protected override void Destroy()
        {
            isQuitting = true;
        }

        #region External Methods
        public static void m_Update()
        {
            // Queued events are dispatched only when something calls this each update; nothing in
            // this class schedules that call.
            if (isQuitting) { return; }

            instance.LocalUpdate();
        }
        private void LocalUpdate()
        {
            // Uses unscaled time, so queued events still go out while Time.timeScale is zero.
            DispatchQueuedEvents(GetTime, ref eventQueue); // discounts compensation
        }


        public static void AddGlobalListener<T>(EventDelegate<T> del) where T : IEvent
        {
            if (isQuitting) return;


            var type = typeof(T);

            if (IsLoggerEnabled)
            {
                m_Logger.Log(LOG_TAG, string.Format("Adding global listener {0} {1} to event type, {2}",
                    del.Target, del.Method, type));
            }


            // A delegate that is already registered is ignored; delegates compare equal by target
            // and method, so subscribing the same method group again does not add a second call.
            if (DelegateLookup.ContainsKey(del)) { return; }

            // The wrapper casts the untyped event back to T; the cast holds because chains are
            // keyed by type and queued events are matched by their runtime type.
            EventDelegate internalDel = (e) => del((T) e);
            instance.delegateLookup[del] = internalDel;


            // Appends to the existing chain, so listeners of one type run in the order they were
            // added.
            if (Delegates.TryGetValue(type, out EventDelegate result))
            {
                instance.delegates[type] = result = (EventDelegate) Delegate.Combine(result, internalDel);
            }
            else
            {
                instance.delegates[type] = internalDel;
            }
        }
        public static void RemoveGlobalListener<T>(EventDelegate<T> del) where T : IEvent
        {
            if (isQuitting) return;


            var type = typeof(T);

            if (IsLoggerEnabled)
            {
                m_Logger.Log(LOG_TAG, string.Format("Removing global listener {0} {1} of event type, {2}",
                    del.Target, del.Method, type));
            }



            if (DelegateLookup.TryGetValue(del, out EventDelegate internalDel))
            {
                if (Delegates.TryGetValue(type, out EventDelegate result))
                {
                    // Only subtracting the stored wrapper removes it; a newly built lambda would
                    // not match anything in the chain.
                    result -= internalDel;

                    // A chain that ends up empty is removed outright, which is what lets the raise
                    // methods invoke any chain they find without a null check.
                    if (result == null) { instance.delegates.Remove(type); }
                    else { instance.delegates[type] = result; }
                }

                instance.delegateLookup.Remove(del);
            }
        }

        public static bool RaiseGlobalEvent<T>(T e, bool shouldLog=true) where T : IEvent
        {
            if (isQuitting) return false;

            if (e == null) { throw new ArgumentNullException("e"); }

            // Looks up the static type T, not e's runtime type, so raising a subclass instance as
            // its base type reaches only the base type's listeners.
            if (Delegates.TryGetValue(typeof(T), out EventDelegate result))
            {
                if (shouldLog && IsLoggerEnabled)
                {
                    m_Logger.Log(LOG_TAG, "Raised Event, " + e.m_Type);
                }

                result(e); // empty delegate entries are removed, so result isn't null
                // Triggered runs after every listener has returned and fires the event's own
                // OnTrigger handlers.
                e.Triggered();

                return true;
            }

            // False means no listener is registered for T, and the event is simply dropped.
            return false;
        }
        private static bool RaiseGlobalEvent(IEvent e) // made private because you still need to queue events for this
        {
            if (isQuitting) return false;

            if (e == null) { throw new ArgumentNullException("e"); }

            // Queued events are held as IEvent, so the chain is chosen by runtime type through
            // m_Type.
            if (Delegates.TryGetValue(e.m_Type, out EventDelegate result))
            {
                if (IsLoggerEnabled)
                {
                    m_Logger.Log(LOG_TAG, "Raised Event " + e.m_Type);
                }

                result(e); // empty delegate entries are removed, so result isn't null
                e.Triggered();

                return true;
            }

            return false;
        }

        /// <summary>Queues the event and return true if the event is queued.<br></br>They will only be queued if the EventManager is still instantiated.</summary>
        private static bool QueueGlobalEvent<T>(T e, ref PriorityQueue<IEvent> queue) where T : IEvent
        {
            if (isQuitting) return false;

            if (e == null) { Debug.LogError("Trying to queue a null event!?"); throw new ArgumentNullException("e"); }

            // An event is queued only if its type has listeners at queue time; otherwise it is
            // discarded and false is returned, even if a listener registers before its dispatch
            // time would have come.
            if (Delegates.ContainsKey(e.m_Type))
            {
                if (IsLoggerEnabled)
                {
                    m_Logger.Log(LOG_TAG, "Queued Event " + e.m_Type);
                }

                // A fresh ID is higher than that of any event queued earlier, so among equal
                // DispatchTime values the comparison ranks this event after them.
                e.IterateQueueID();
                queue.Enqueue(e);
                return true;
            }

            if (IsLoggerEnabled)
            {
                m_Logger.LogWarning(LOG_TAG, "No key, " + e.m_Type + ", found!\nMaybe it's just not used yet?");
            }

            return false;
        }
        public static bool QueueGlobalEvent<T>(T e) where T : IEvent
        {
            // DispatchTime becomes now plus the event's delay: queued at 12.0 s with a 0.5 s
            // delay, it goes out on the first update at or after 12.5 s.
            e.UpdateTime(Time.unscaledTime); // used because of eventqueue.dequeue
            return QueueGlobalEvent(e, ref instance.eventQueue);
        }
        public void DispatchQueuedEvents(double time, ref PriorityQueue<IEvent> queue)
        {
            if (queue.Count == 0) { return; }

            float deltaTime = 0;
            double currentTime = time;
            // Stops at the first front event whose DispatchTime is still in the future; the events
            // behind it wait for a later update.
            while (queue.Count > 0 && queue.Peek().DispatchTime <= currentTime)
            {
                // With limiting on, deltaTime grows by this frame's unscaled delta for each
                // dispatched event. At 0.03 s frames and a 0.1 limit it reads 0.03, 0.06, 0.09 and
                // then 0.12, so the check returns before a fifth event and the rest stay queued
                // for the next update.
                if(shouldLimitQueueProcesing &&
                    deltaTime > maxQueueProcessTime) { return; }


                if (IsLoggerEnabled)
                {
                    m_Logger.Log(LOG_TAG, string.Format("Dispatching queued event, {0}", queue.Peek().m_Type));
                }

                // The event is dequeued before its listeners run, so if a listener queues a new
                // event that is already due, this same loop handles it.
                RaiseGlobalEvent(queue.Dequeue());

                if(shouldLimitQueueProcesing) { deltaTime += GetDeltaTime; }

            }
        }
        #endregion External Methods

        /// <summary>
        /// Logging needs both an initialized singleton and an enabled logger.
        /// </summary>
        private static bool IsLoggerEnabled => IsInited && m_Logger.logEnabled;
    }
}
