/*
 * Asset holding one animation's sprite frames, playback rate (60 fps by default), kind, and named
 * triggers tied to frame numbers.
 */
using UnityEngine;

namespace Briralio
{
	public class AnimationTemplate : ScriptableObject
	{
		public string animName;
		public AnimationTriggerType type;
		public Sprite[] sprites;
		public AnimationTrigger[] triggers;
		public float fps = 60f;
	}

	[System.Serializable]
	public class AnimationTrigger
	{
		public string name;
		public int frame;
	}
}
