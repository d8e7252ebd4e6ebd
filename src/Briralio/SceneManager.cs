/*
 * Loads scenes on request through a loading-screen sequence and answers static questions about
 * scenes from a SceneDatabase asset loaded from Resources. A QuerySceneChangeEvent starts the
 * LoadScene coroutine, which pauses time, shows the loading scene, adds the target scene, and
 * raises begin, ready and end events along the way. IsLoading is true for the whole sequence, and
 * PlayerManager.Start waits on it before spawning players. Database positions are treated as build
 * indices, so the database order must match the build order. Two console commands let a developer
 * jump to a scene or list scene IDs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using CUDLR;


namespace Briralio
{
    public class SceneManager : PersistentSingleton<SceneManager> 
    {
        #region Component Constructors
        public SceneManager()
        {
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// If play starts directly in a Revengeance stage, the game mode is switched to match,
        /// because no menu set it.
        /// </summary>
        protected override void AwakeSetup()
        {
            base.AwakeSetup();
            Debug.Log("Initializing " + m_Database + "...");
            
            EventManager.AddGlobalListener<QuerySceneChangeEvent>(HandleSceneChangeQuery);

            // The loading canvas is parented to this object so it survives scene loads together
            // with this singleton.
            loadingCanvasInstance = Instantiate(loadingCanvasPrefab, transform);
            IsLoading = false;

            UpdateRichPresence(GetCurrentSceneID());
            
            switch (SceneManager.GetCurrentSceneID())
            {
				case SceneID.RevengeanceStage1:
				case SceneID.RevengeanceStage2:
				case SceneID.RevengeanceStage3:
				case SceneID.RevengeanceStage4:
				case SceneID.RevengeanceStage5:
				case SceneID.RevengeanceStage6:
				case SceneID.RevengeanceStage7:
				case SceneID.RevengeanceStage8:
                    GameManager.SetGameMode(GameMode.Revengeance);
                    break;
            }

            Debug.Log ("Current SceneID is " + SceneManager.GetCurrentSceneID () +
                "\nActive scene = " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().path +
                "\nBuild index = " + SceneManager.GetCurrentSceneIndex());
        }
        
        protected override void Destroy()
        {
            EventManager.RemoveGlobalListener<QuerySceneChangeEvent>(HandleSceneChangeQuery);
        }
        /// <summary>
        /// StopAllCoroutines cancels any load still running, so only the latest request finishes.
        /// The begin event is queued before loading starts.
        /// </summary>
        void HandleSceneChangeQuery(QuerySceneChangeEvent e)
        {
            EventManager.QueueGlobalEvent(new SceneChangeBeginEvent(this, e.TargetSceneID));

            // starts the scene loading
            StopAllCoroutines();
            // The database index of the target ID is passed on as a build index.
            StartCoroutine(LoadScene(m_Database.GetIndexOfKey(e.TargetSceneID)));
        }
        #endregion
        #region Coroutines
        /// <summary>
        /// Time stays paused from the first fade until the target scene is active. The loading
        /// scene is loaded in single mode, which replaces the old scenes, and the target is then
        /// added on top of it.
        /// </summary>
        IEnumerator LoadScene(int sceneIndex)
        {
            ServiceLocator<TimescaleProvider>.GetService().Pause(this);
            IsLoading = true;
            yield return StartCoroutine(loadingCanvasInstance.FadeInAsync());

            // collect garbage 
            System.GC.Collect();

            // load loading screen
            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LOADING_SCREEN_SCENE_NAME);
            // The canvas audio listener covers the gap when only the loading scene is open, and it
            // is switched off once the target scene is active.
            loadingCanvasInstance.EnableAudioListener(true);
            yield return StartCoroutine(loadingCanvasInstance.FadeOutAsync());
            // Sets the earliest time the loading screen may be removed. Example: if the target
            // loads in 0.05 seconds, the code waits another 0.15 seconds.
            float endTime = Time.unscaledTime + LOADING_FADE_MIN_DURATION;

            // load the actual scene we want
            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneIndex, LoadSceneMode.Additive);
            // The added scene must be made active, because GetCurrentSceneID reads the active
            // scene's build index.
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(sceneIndex));
            loadingCanvasInstance.EnableAudioListener(false);

            // fade scene when ready
            EventManager.QueueGlobalEvent(new StageReadyEvent(this));
            ServiceLocator<TimescaleProvider>.GetService().Resume(this);

            if (Time.unscaledTime < endTime)
                yield return YieldUtility.GetUnscaled(endTime - Time.unscaledTime);

            // unload loading screen
            yield return StartCoroutine(loadingCanvasInstance.FadeInAsync());
            yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(LOADING_SCREEN_SCENE_NAME);
            UpdateRichPresence(GetCurrentSceneID());
            yield return StartCoroutine(loadingCanvasInstance.FadeOutAsync());
            EventManager.QueueGlobalEvent(new SceneChangeEndEvent(this, sceneIndex));
            // Cleared only after the end event is queued, so anything waiting on IsLoading sees
            // the finished scene.
            IsLoading = false;
        }
        #endregion
        #region Accessors
        public static SceneInfo GetCurrentSceneInfo()
        {
            return m_Database.GetElementAt(GetCurrentSceneID());
        }
        /// <summary>
        /// Returns None when the active build index is past the end of the database.
        /// </summary>
        public static SceneID GetCurrentSceneID()
        {
            if (m_Database.Count <= GetCurrentSceneIndex())
                return SceneID.None;
            return m_Database.GetElementAtIndex(GetCurrentSceneIndex()).m_SceneID;
        }
        public static SceneID GetNextSceneID()
        {
            return m_Database.GetElementAtIndex(GetNextStageIndex()).m_SceneID;
        }

        public static int GetCurrentSceneIndex()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
        }
        /// <summary>
        /// Linear search that returns -1 when the ID is not in the database.
        /// </summary>
        public static int GetStageIndex(SceneID id)
        {
            for (int i = 0; i < m_Database.Count; i++)
            {
                if (m_Database.GetElementAtIndex(i).m_SceneID.Equals(id))
                    return i;
            }
            return -1;
        }
        public static SceneID GetSceneID(int index)
        {
            if (m_Database.Count <= index)
                return SceneID.None;
            return m_Database.GetElementAtIndex(index).m_SceneID;
        }
        /// <summary>
        /// After a final stage the next scene is ScoreTally. Otherwise it is the next build index,
        /// so stages must sit in build order.
        /// </summary>
        public static int GetNextStageIndex()
        {
            if (IsFinalStage())
                return m_Database.GetIndexOfKey(SceneID.ScoreTally);
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1;
        }

        public static bool IsFinalStage()
        {
            return GetCurrentSceneID() == SceneID.ClassicStage4_2 || 
                GetCurrentSceneID() == SceneID.RevengeanceStage8;
        }
        
        static void UpdateRichPresence(SceneID id)
        {
        }
        static void ClearRichPresence()
        {
        }
        #endregion
        #region Components
        static GameMode m_GameMode { get { return GameManager.m_GameMode; } }
        public static bool IsLoading { get; private set; }
        /// <summary>
        /// Loaded from Resources on first use and cached in a static field for later calls.
        /// </summary>
        static SceneDatabase m_Database
        {
            get
            {
                if (_database == null)
                    _database = Resources.Load<SceneDatabase>(FILE_NAME);
                return _database;
            }
        }
        [SerializeField]
        HUDLoadingCanvas loadingCanvasPrefab;
        HUDLoadingCanvas loadingCanvasInstance;
        static SceneDatabase _database;
        #endregion
        #region Scene Loading
		/// <summary>
		/// Console command: parses the first argument as a SceneID name and requests the change
		/// through the normal event. Names that fail to parse are only logged.
		/// </summary>
		[CUDLR.Command("scene", "go to desired scene", true)]
		public static void GoToStage(string[] args)
		{
			if (args.Length < 1)
			{
				CUDLR.Console.Log("expected : object print <SceneID>");
				return;
			}
			
			string find = args[0];
			try
			{
				SceneID id = (SceneID)Enum.Parse(typeof(SceneID), find);
				EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(null, id));
			}
			catch
			{
				Debug.LogError(find + " is not a valid SceneID");
			}					
		}
		/// <summary>
		/// Lists every SceneID name, one per line, for use with the scene command.
		/// </summary>
		[CUDLR.Command("print scenes", "prints SceneIDs", true)]
		public static void PrintSceneIDs()
		{	
			string s = "SceneIDs:";
			string[] SceneIDs = Enum.GetNames(typeof(SceneID));
			for (int i = 0; i < SceneIDs.Length; i++)
			{
				s += "\n •" + SceneIDs[i];
			}
			CUDLR.Console.Log(s);
		}
		#endregion

		const string LOADING_SCREEN_SCENE_NAME = "Loading Screen";
		/// <summary>
		/// Minimum seconds between the loading screen finishing its fade-out and the fade-in that
		/// starts its removal.
		/// </summary>
		const float LOADING_FADE_MIN_DURATION = 0.2f;
		const string FILE_NAME = "Scenes";
	}
}
