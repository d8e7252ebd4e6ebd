// Stand-in for InControl (the input library, absent here): the manager component the scene creates.
// Its Update evaluates every device and action set once per frame, so no edge is missed on a frame nobody reads.
using UnityEngine;

namespace InControl
{
	public class InControlManager : MonoBehaviour
	{
		private static InControlManager instance;

		/// <summary>Kept for the caller; there is no native input layer here to keep awake.</summary>
		public bool nativeInputPreventSleep;

		public static InControlManager Instance => instance ? instance : (instance = FindObjectOfType<InControlManager>());

		private void Update()
		{
			InputManager.Update();
		}
	}
}
