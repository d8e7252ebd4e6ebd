using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// All states must extend this class.
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    /// <typeparam name="T"></typeparam>
    public abstract class State<TEnum, T> where TEnum : struct
    {
        protected State() {}

        protected State(StateMachine<TEnum, T> _fsm) : this() 
        {
            SetFSM(_fsm);
        }

        public virtual void Enter(T owner) { }
        public virtual void Execute(T owner, float deltaTime) { }
        public virtual void Exit(T owner) { }

        /// <summary>
        /// Receive a notification event.
        /// </summary>
        /// <param name="eventId"></param>
        public virtual void OnEvent(Briralio.FSMEventType eventId) { }

        /// <summary>
        /// Sets the FSM that owns the state.
        /// </summary>
        /// <param name="_fsm"></param>
        public void SetFSM(StateMachine<TEnum, T> _fsm)
        {
            // Set by AddState or the protected constructor; until then fsm is null and GetOwner
            // throws.
            fsm = _fsm;
        }

        /// <summary>
        /// Gets a pointer to the owner of the FSM.
        /// </summary>
        /// <returns></returns>
        public T GetOwner() 
        {
            return fsm.Owner;
        }

        /// <summary>
        /// An identifier for the FSM State. Useful for debugging.
        /// </summary>
        /// <returns></returns>
        public virtual string GetStateName() 
        {
            // Strips the six-character "State_" prefix: "State_Idle" gives "Idle". Type names
            // shorter than six characters throw.
            return GetType().Name.Substring(6);
        }

        /// <summary>
        /// Is the state busy executing an attack?
        /// </summary>
        /// <value></value>
        public virtual bool IsAttackBusy
        {
            get => false;
        }

        /// <summary>
        /// Is the state busy moving?
        /// </summary>
        /// <value></value>
        public virtual bool IsMoveBusy
        {
            get => false;
        }

        /// <summary>
        /// Is this state busy rolling?
        /// </summary>
        /// <value></value>
        public virtual bool IsRollBusy
        {
            // Defaults to IsAttackBusy, so a state that blocks attacks also blocks rolling unless
            // it overrides this.
            get => IsAttackBusy;
        }

        /// <summary>
        /// Should you be able to kick entities out of this state?
        /// False by default.
        /// </summary>
        public virtual bool IsKickable
        {
            get => false;
        }

        /// <summary>
        /// Can characters be attacked while playing this state? True by
        /// default.
        /// </summary>
        public virtual bool IsVulnerable
        {
            get => true;
        }

        /// <summary>
        /// Can characters be attacked with a special state while playing
        /// this state? True by default.
        /// </summary>
        public virtual bool IsVulnerableToSpecials
        {
            get => true;
        }

        protected StateMachine<TEnum, T> fsm
        {
            get;
            private set;
        }

    }
    
    /// <summary>
    /// State machine that encompasses the lifecycle of the parent object.
    /// Populate this machine with states.
    /// </summary>
    /// <typeparam name="TEnum">Enumeration that describes the state of the machine.</typeparam>
    /// <typeparam name="T">The owner of the machine.</typeparam>
    public class StateMachine<TEnum, T> where TEnum : struct 
    {
        //----------------------------------------------------------
        #region Properties
        //----------------------------------------------------------

        // Mirrors the game logger's enabled state (for convenience).
        private UnityEngine.ILogger m_Logger = new Logger(UnityEngine.Debug.unityLogger);
        private bool ShouldLog { get { return m_Logger.logEnabled; } }

        // The owner of the Finite State Machine.
        public T Owner { get; private set; }

        public bool IsActivated { get; private set; }

        // State lookup dictionary where each state is stored by a unique key
        protected Dictionary<TEnum, State<TEnum, T>> StateLookup { get; private set; }
        #endregion

        //----------------------------------------------------------
        #region Private_Variables
        //----------------------------------------------------------

        // The default state of the FSM.
        State<TEnum, T> defaultState = null;

        // The previous state of the FSM.
        State<TEnum, T> previousState = null;

        // The current running state of the FSM.
        State<TEnum, T> currentState = null;

        // Global state of the FSM.
        State<TEnum, T> globalState = null;

        // State stack to keep track of forking.
        Stack<State<TEnum, T>> revertHistoryStack;
        const string LOG_TAG_FORMAT = "StateMachine<{0}, {1}>";
        #endregion

        //----------------------------------------------------------
        #region ConstructionAndDeconstruction
        //----------------------------------------------------------

        /// Initialiser list.
        public StateMachine(
            T owner,
            State<TEnum, T> currentState = null,
            State<TEnum, T> previousState = null,
            State<TEnum, T> globalState = null
        ) {
            StateLookup = new Dictionary<TEnum, State<TEnum, T>>();
            revertHistoryStack = new Stack<State<TEnum, T>>();
            // Logging starts disabled, so every m_Logger.LogError in this class is silent. Only
            // the Debug.LogError in RevertToPreviousState always reaches the console.
            m_Logger.logEnabled = false;

            Owner = owner;
            // The starting state doubles as the default until SetDefaultState replaces it.
            defaultState = currentState;
            this.currentState = currentState;
            this.previousState = previousState;
            this.globalState = globalState;
        }
        #endregion

        //----------------------------------------------------------
        #region MainLifecycle
        //----------------------------------------------------------

        /// <summary>
        /// Executes current state and global state.
        /// </summary>
        public void m_Update(float deltaTime)
        {
            // If the finite state machine is not active then return.
            if (IsActivated == false)
            {
                return;
            }

            // If a global state exists, execute the behaviour.
            if (globalState != null)
            {
                // The global state runs before the current state on every update.
                globalState.Execute(Owner, deltaTime);
            }

            // Execute the state.
            if (currentState != null)
            {
                currentState.Execute(Owner, deltaTime);
            }
        }

        /// <summary>
        /// Activates the state machine. Must be invoked prior to usage.
        /// </summary>
        public void Activate() 
        {
            // Both checks leave IsActivated false. A machine built without a starting state needs
            // ChangeState or RevertToDefaultState before this.
            if (StateLookup.Count == 0)
            {
                m_Logger.LogError(GetLogTag(), "Can't activate FSM: FSM has no states");
                return;
            }

            if (currentState == null)
            {
                m_Logger.LogError(GetLogTag(), "Can't activate FSM: No starting state has been defined");
                return;
            }

            IsActivated = true;
        }

        /// <summary>
        /// Deactivates the state machine. 
        /// </summary>
        public void Deactivate()
        {
            // Set the flag to false.
            IsActivated = false;
            // Exits the current state and nulls current and previous, so Activate fails until a
            // new state is set. The blip history is kept.
            ClearState();
        }
        #endregion
        
        //----------------------------------------------------------
        #region SetterMethods
        //----------------------------------------------------------

        /// <summary>
        /// Sets the default state, that is used when no action
        /// is being performed.
        /// </summary>
        /// <param name="e"></param>
        public void SetDefaultState(TEnum e)
        {
            // An unregistered key leaves the default null; RevertToDefaultState then logs and does
            // nothing.
            defaultState = GetStateByID(e);
        }

        /// <summary>
        /// Sets the global state of the FSM as an alias.
        /// </summary>
        /// <param name="s"></param>
        public void SetGlobalState(State<TEnum, T> s)
        {
            globalState = s;
        }

        #endregion
        
        //----------------------------------------------------------
        #region Dictionary_Handling
        //----------------------------------------------------------

        public bool AddState(TEnum key, State<TEnum, T> value)
        {
            State<TEnum, T> s;

            // If state already exists in FSM.
            if (StateLookup.TryGetValue(key, out s))
            {
                // Duplicate keys are rejected and the first registered state stays.
                m_Logger.LogError(GetLogTag(), $"Can't add state: {key} state is already present");
                return false;
            }

            // Binds the state to this machine; a state added to a second machine points to the
            // last one.
            value.SetFSM(this);
            StateLookup.Add(key, value);
            return true;
        }

        public bool RemoveState(TEnum key)
        {
            // Current, previous and default references to the removed state are left as they are.
            return StateLookup.Remove(key);
        }
        #endregion

        //----------------------------------------------------------
        #region FSMControls
        //----------------------------------------------------------

        /// <summary>
        /// Clears the entire state of the FSM. 
        /// 
        /// NOTE: This method is considered unsafe to use. 
        /// Put the FSM to a NULL state and clears all variables.
        /// </summary>
        private void ClearState() 
        {
            if (currentState != null)
            {
                currentState.Exit(Owner);
            }

            currentState = null;
            previousState = null;
        }

        /// <summary>
        /// Change to a new state.
        /// </summary>
        /// <param name="newState">The new state of the FSM.</param>
        public void ChangeState(State<TEnum, T> newState) 
        {
            if (currentState != newState) 
            {
                // Re-entering the current state keeps the earlier previous state, so a revert
                // still goes back past the restart.
                previousState = currentState;
            }

            if (currentState != null)
            {
                // Exit of the old state always runs before Enter of the new one, even for the same
                // instance, which restarts it.
                currentState.Exit(Owner);
            }

            currentState = newState;
            // newState must not be null; the old state has already exited by this point.
            currentState.Enter(Owner);
        }

        public void ChangeState(TEnum e)
        {
            // The key must be registered; GetStateByID returns null for unknown keys.
            ChangeState(GetStateByID(e));
        }

        /// <summary>
        /// Change to a new state. When the newState completes its behaviour, revert
        /// back to the previous state.
        /// </summary>
        /// <param name="state"></param>
        void PushBlipState(State<TEnum, T> state) 
        {

            // Target state is invalid.
            if (state == null || IsInState(state)) 
            {
                // Null or the already-running state is ignored, and nothing is pushed onto the
                // history.
                return;
            }


            // Save the previous state onto the history stack.
            revertHistoryStack.Push(currentState);

            // Move to the blip state.
            ChangeState(state);
        }

        public void PushBlipState(TEnum e)
        {
            PushBlipState(GetStateByID(e));
        }

        /// <summary>
        /// Reverts back to the previously saved state.
        /// </summary>
        public void RevertToPreviousState() 
        {
            // Revert to history if history is not empty.
            if (revertHistoryStack.Count > 0)
            {
                // History entries take priority over previousState, and a popped null falls
                // through to the field below. This local shadows the field only inside this block.
                State<TEnum, T> previousState = revertHistoryStack.Pop();
                if (previousState != null)
                {
                    ChangeState(previousState);
                    return;
                }
            }

            // Target previous state is null.
            if (previousState == null)
            {
                Debug.LogError("Attempting to revert to previous state, but no previous state has been defined");
                return;
            }

            // Revert states.
            ChangeState(previousState);
        }

        /// <summary>
        /// Reverts to the default state and exits the current one.
        /// </summary>
        public void RevertToDefaultState() 
        {
            // If there is no default state, then don't do it.

            if (defaultState == null)
            {
                m_Logger.LogError(GetLogTag(), "Attempting to revert to defaultState state, but no defaultState state has been defined");
                return;
            }

            ChangeState(defaultState);
        }

        /// <summary>
        /// Send a notification event to the currently active state of the FSM.
        /// </summary>
        /// <param name="eventId"></param>
        public void NotifyEvent(Briralio.FSMEventType eventId)
        {
            // If the FSM is not active then return.
            if (IsActivated == false)
            {
                // Events are dropped while the machine is inactive.
                m_Logger.LogError(GetLogTag(), "Can't notify event: FSM is not active");
                return;
            }

            // Notify the event.
            currentState.OnEvent(eventId);
        }

        #endregion 
        
        //----------------------------------------------------------
        #region Getters
        //----------------------------------------------------------

        /// <summary>
        /// Test against the current state to see if the testState
        /// is valid.
        /// </summary>
        /// <param name="testState">The state to test.</param>
        /// <returns>Returns true if this state is the currently one.</returns>
        public bool IsInState(State<TEnum, T> testState)
        {
            // With no current state, no state counts as the current one.
            return currentState != null && currentState.Equals(testState);
        }

        public bool IsInState(TEnum e)
        {
            State<TEnum, T> s;

            if (!StateLookup.TryGetValue(e, out s))
            {
                // Unregistered keys count as not being in that state.
                return false;
            }
            return IsInState(s);
        }

        /// <summary>
        /// Gets a registered state by its ID.
        /// </summary>
        /// <param name="e">The identifier of the state.</param>
        /// <returns></returns>
        public State<TEnum, T> GetStateByID(TEnum e) 
        {
            State<TEnum, T> target = null;

            // State was null.
            if (!StateLookup.TryGetValue(e, out target)) 
            {
                m_Logger.LogError(GetLogTag(), $"<StateMachine::GetStateByID>:{Owner} trying to acquire a null state by ID, {e}");
            }

            return target;
        }

        public State<TEnum, T> GetCurrentState()
        {
            return currentState;
        }

        public State<TEnum, T> GetDefaultState()
        {
            return defaultState;
        }

        public State<TEnum, T> GetGlobalState()
        {
            return globalState;
        }

        public State<TEnum, T> GetPreviousState()
        {
            return previousState;
        }

		public string GetNameOfCurrentState() 
		{
			// Needs a current state as well.
			return currentState.GetStateName ();
		}

        public string GetDictionaryString()
        {
            string s = "State Lookup:";
            foreach (var k in StateLookup) 
            {
                // <i> is Unity rich text, so values show in italics where rich text is rendered.
                s += $"\n •[{k.Key}] <i>{k.Value.ToString()}</i>";
            }
            return s;
        }
        #endregion

        /// <summary>
        /// The tag is rebuilt from the generic arguments' type names on every log call.
        /// </summary>
        string GetLogTag() => string.Format(LOG_TAG_FORMAT, typeof(TEnum), typeof(T));
    }
}
