using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Lets an action through at most once per interval of scaled game time, so it stalls while the
	/// game is paused. The first check is always ready.
	/// </summary>
	public class Regulator
	{
		private readonly float interval;
		private float nextTime = float.MinValue;

		public Regulator(float interval)
		{
			this.interval = interval;
		}

		/// <summary>
		/// True once the interval has passed since the last true, which starts the next interval.
		/// </summary>
		public bool IsReady()
		{
			if (Time.time < nextTime)
				return false;

			nextTime = Time.time + interval;
			return true;
		}
	}
}
