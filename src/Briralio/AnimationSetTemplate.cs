/*
 * An asset that holds a list of animation templates as one set.
 */
using UnityEngine;

namespace Briralio
{
	public class AnimationSetTemplate : ScriptableObject
	{
		public AnimationTemplate[] animations;
	}
}
