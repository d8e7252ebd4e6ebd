using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Shared yield instructions, so coroutines do not allocate a new one per wait. Waits are cached
	/// per duration.
	/// </summary>
	public static class YieldUtility
	{
		private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

		public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
		public static readonly WaitForFixedUpdate FixedUpdate = new WaitForFixedUpdate();

		/// <summary>
		/// Waits in scaled time, so it stalls while the game is paused.
		/// </summary>
		public static WaitForSeconds Get(float seconds)
		{
			WaitForSeconds wait;
			if (!waits.TryGetValue(seconds, out wait))
			{
				wait = new WaitForSeconds(seconds);
				waits.Add(seconds, wait);
			}
			return wait;
		}

		/// <summary>
		/// Waits in real time. Each call gets its own, since a realtime wait keeps its own countdown.
		/// </summary>
		public static WaitForSecondsRealtime GetUnscaled(float seconds)
		{
			return new WaitForSecondsRealtime(seconds);
		}
	}
}
