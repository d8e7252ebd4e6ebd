/*
 * Abstract base for a running game session. Derived classes supply startup, per-frame update and
 * shutdown, while this class owns frame skipping and service registration. The constructor
 * initialises VersionUtility and the ResolutionManager singleton before any derived setup.
 */
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;

namespace Briralio
{
    public abstract class GameInstance
    {
        protected GamePlatformController platformController;
        private Queue<int> frameSkipQueue = new Queue<int>();

        protected GameInstance()
        {
            VersionUtility.Init();
            Singleton<ResolutionManager>.Init();
        }
        public abstract bool Begin(GamePlatformController platform);
        /// <summary>
        /// Delegates to platformController, which only derived classes can assign.
        /// </summary>
        public bool Save() { return platformController.SaveData(); }
        public abstract void Update(float unscaledDeltaTime);
        public abstract void LateUpdate();
        public abstract void End();
        /// <summary>
        /// Each call takes one frame from the head entry and re-queues the remainder at the back,
        /// returning true while any skip is pending. A queue of [2] gives true, true, then false.
        /// An entry of 0 or less still skips one frame.
        /// </summary>
        protected bool CalculateFrameSkips()
        {
            if (frameSkipQueue.Count <= 0)
                return false;

            int frames = frameSkipQueue.Peek();
            --frames;
            frameSkipQueue.Dequeue();
            if (frames > 0)
                frameSkipQueue.Enqueue(frames);
            return true;
        }

        internal void QueueFrameSkips(int i)
        {
            InControl.InputManager.ClearInputState();
            frameSkipQueue.Enqueue(i);
        }

        internal void SetupService<T>(T provider) where T : Service, new()
        {
            ServiceLocator<T>.Provide(provider);
        }
        public GamePlatformController PlatformController { get { return platformController; } }
        public abstract bool IsInitialized { get; }
        public abstract bool IsConsoleAvailable { get; }
        public abstract GameStateType State { get; }
        protected Queue<int> FrameSkipQueue { get { return frameSkipQueue; } }
    }
}
