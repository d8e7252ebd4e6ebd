// The start: does the engine's part for the project's scripts, as Unity would with the first scene.
// It sets the data folder, loads the first scene's boot object (a SceneSetup), steps frames, hands each typed line
// to the debug console and prints what the console and the log say. At the end of input it quits.
using System;
using System.IO;
using UnityEngine;

internal static class Program
{
	private const float FRAME = 1f / 60f;
	private const int FRAMES_PER_LINE = 10;
	private const int MAX_LOADING_FRAMES = 600;

	private static void Main(string[] args)
	{
		Application.persistentDataPath = args.Length > 0
			? Path.GetFullPath(args[0])
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".briralio");
		Directory.CreateDirectory(Application.persistentDataPath);
		CUDLR.Console.OnChange += line => System.Console.WriteLine(line);
		// The build settings: the game's scenes in build order, then the loading screen.
		UnityEngine.SceneManagement.SceneManager.s_BuildScenes.Clear();
		UnityEngine.SceneManagement.SceneManager.s_BuildScenes.AddRange(Resources.Load<Briralio.SceneDatabase>("Scenes").keys.ConvertAll(id => id.ToString()));
		UnityEngine.SceneManagement.SceneManager.s_BuildScenes.Add("Loading Screen");

		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scene Setup"));
		Step(FRAMES_PER_LINE);

		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) { continue; }
			System.Console.WriteLine("> " + line);
			CUDLR.Console.Run(line);
			Step(FRAMES_PER_LINE);
		}
		EngineLoop.Quit();
	}

	/// <summary>Steps the frames, then on while a scene change is loading, so that each line sees its result.</summary>
	private static void Step(int frames)
	{
		for (int i = 0; i < frames || (Briralio.SceneManager.IsLoading && i < MAX_LOADING_FRAMES); i++)
		{
			EngineLoop.Step(FRAME);
		}
	}
}
