using UnityEngine;


namespace Briralio
{
	/// The sole point for the creation of the InControl singleton.
	public class InControlSetup : MonoBehaviour 
	{
		[SerializeField]
		private GameObject inControlPrefab;
		/// <summary>
		/// Static, so the check holds across scene loads and each scene can hold its own
		/// InControlSetup.
		/// </summary>
		private static GameObject inControlInstance;

		private const string LOG_TAG = "InControl Setup";


		private void Awake()
		{
			// prevent clone instances
			if (!inControlInstance)
			{
				Debug.unityLogger.Log(LOG_TAG, "Setting up InControl...");
				// The prefab instance is created only once for the whole app run.
				inControlInstance = Instantiate(inControlPrefab) as GameObject;
			}
		}
	}
}
