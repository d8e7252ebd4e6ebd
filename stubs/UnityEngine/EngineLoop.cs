// Stand-in for UnityEngine (the engine, absent here): the player loop's entry points, which the start (host) and
// the tests call in place of the engine: one frame step, and the quit.
namespace UnityEngine
{
	internal static class EngineLoop
	{
		/// <summary>Runs one frame that took <paramref name="unscaledDeltaTime"/> seconds of real time, in Unity's order:
		/// audio clocks, scene loads, Start, FixedUpdate and physics steps, Update, coroutines, LateUpdate, visibility, end
		/// of frame, destruction.</summary>
		internal static void Step(float unscaledDeltaTime)
		{
			Time.BeginFrame(unscaledDeltaTime);
			AudioSource.AdvanceClocks();
			SceneManagement.SceneManager.ProcessOperations();
			Lifecycle.RunStarts();
			while (Time.NextFixedStep())
			{
				Time.s_InFixedStep = true;
				try
				{
					Lifecycle.RunMessage("FixedUpdate");
					Physics2D.Simulate();
					Lifecycle.ResumeWaiting<WaitForFixedUpdate>();
				}
				finally { Time.s_InFixedStep = false; }
			}
			Lifecycle.RunStarts();  // scripts created or enabled during FixedUpdate
			Lifecycle.RunMessage("Update");
			Lifecycle.ResumeCoroutines();
			Lifecycle.RunMessage("LateUpdate");
			Renderer.SendVisibility();
			Lifecycle.ResumeWaiting<WaitForEndOfFrame>();
			Lifecycle.ProcessDestroys();
			Input.EndFrame();
		}

		/// <summary>Sends OnApplicationQuit to every script on an active live object, then destroys every live object.</summary>
		internal static void Quit() => Lifecycle.Quit();
	}
}
