// Stand-in for UnityEngine.SceneManagement (the engine, absent here): scenes tracked by name and build index.
// Scenes are not authored here, so a loaded scene is empty; loading and unloading destroy the objects they replace.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		SceneManager.SceneData Data => SceneManager.Find(m_Handle);
		public int handle => m_Handle;
		public string name => Data?.Name;
		public int buildIndex => Data?.BuildIndex ?? -1;
		public string path => Data is null ? "" : "Assets/Scenes/" + Data.Name + ".unity";
	}

	public static class SceneManager
	{
		internal sealed class SceneData
		{
			internal int Handle, BuildIndex;
			string name;
			// The first scene is named from the build list when it is read, as the list may be set after start-up.
			internal string Name { get => name ?? s_BuildScenes[BuildIndex]; set => name = value; }
		}

		sealed class SceneOperation : AsyncOperation
		{
			internal int Frame;
			internal SceneData Load, Unload;
			internal LoadSceneMode Mode;
		}

		internal const int DontDestroyOnLoadHandle = -1;

		/// <summary>Scene names by build index, where known; others are named "Scene i".</summary>
		internal static readonly List<string> s_BuildScenes = new List<string> { "Scene 0" };

		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<SceneOperation> s_Pending = new List<SceneOperation>();
		static SceneData s_Active;
		static int s_NextHandle;

		static SceneManager() { Reset(); }

		internal static int ActiveHandle => s_Active.Handle;

		public static Scene GetActiveScene() => new Scene(s_Active.Handle);

		/// <summary>The loaded scene with that build index (an invalid Scene if none is loaded).</summary>
		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (SceneData d in s_Loaded) if (d.BuildIndex == buildIndex) return new Scene(d.Handle);
			return default;
		}

		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = Find(scene.handle);
			if (d is null) throw new ArgumentException("SceneManager.SetActiveScene failed; the scene is not loaded or not valid.");
			s_Active = d;
			return true;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneBuildIndex < 0)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
				return null;
			}
			string name = sceneBuildIndex < s_BuildScenes.Count ? s_BuildScenes[sceneBuildIndex] : "Scene " + sceneBuildIndex;
			return Queue(new SceneOperation { Load = new SceneData { Name = name, BuildIndex = sceneBuildIndex }, Mode = mode });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
			=> Queue(new SceneOperation { Load = new SceneData { Name = sceneName, BuildIndex = s_BuildScenes.IndexOf(sceneName) }, Mode = mode });

		public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(s_Loaded.Find(d => d.Name == sceneName));

		static AsyncOperation Unload(SceneData d)
		{
			if (d is null || s_Loaded.Count <= 1)
			{
				Debug.LogError(d is null ? "Scene to unload is invalid." : "Unloading the last loaded scene " + d.Name + " is not supported.");
				return null;
			}
			return Queue(new SceneOperation { Unload = d });
		}

		static AsyncOperation Queue(SceneOperation op)
		{
			op.Frame = Time.frameCount;
			s_Pending.Add(op);
			return op;
		}

		internal static SceneData Find(int handle) => s_Loaded.Find(d => d.Handle == handle);

		/// <summary>Carries out the operations requested on earlier frames (called at the start of a frame).</summary>
		internal static void ProcessOperations()
		{
			foreach (SceneOperation op in s_Pending.ToArray())
			{
				if (op.Frame >= Time.frameCount) continue;
				s_Pending.Remove(op);
				if (op.Load is not null) LoadNow(op.Load, op.Mode);
				else if (s_Loaded.Count > 1) UnloadNow(op.Unload);
				op.Complete();
			}
		}

		static void LoadNow(SceneData scene, LoadSceneMode mode)
		{
			scene.Handle = ++s_NextHandle;
			if (mode == LoadSceneMode.Single)
			{
				s_Active = scene;  // objects made while the old scenes are destroyed belong to the new one
				foreach (SceneData other in s_Loaded.ToArray()) UnloadNow(other);
				Time.ResetLevelLoad();
			}
			s_Loaded.Add(scene);
		}

		static void UnloadNow(SceneData scene)
		{
			if (!s_Loaded.Remove(scene)) return;
			Lifecycle.DestroyScene(scene.Handle);
			if (s_Active == scene && s_Loaded.Count > 0) s_Active = s_Loaded[0];
		}

		/// <summary>Back to the first scene alone, as at start-up (after EngineLoop.Quit).</summary>
		internal static void Reset()
		{
			s_Loaded.Clear();
			s_Pending.Clear();
			s_Active = new SceneData { Handle = ++s_NextHandle, BuildIndex = 0 };
			s_Loaded.Add(s_Active);
		}
	}
}
