using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// Time stops while any source holds a pause; otherwise it runs at the product of the mods, so a
	/// 0.25 slow-motion under a 0 freeze stays frozen. Each source is counted once: a second Pause or
	/// mod from the same source replaces the first.
	/// </summary>
	public class TimescaleProvider_Standard : TimescaleProvider
	{
		private readonly HashSet<object> pauseSources = new HashSet<object>();
		private readonly Dictionary<object, float> timescaleMods = new Dictionary<object, float>();

		public TimescaleProvider_Standard() : base() { }

		/// <summary>
		/// Time runs normally again once the game has ended.
		/// </summary>
		public override void Cleanup()
		{
			pauseSources.Clear();
			timescaleMods.Clear();
			Time.timeScale = 1f;
		}

		public override bool IsPaused { get { return pauseSources.Count > 0; } }

		/// <summary>
		/// Applies the sources to Time.timeScale; changes made during a frame take effect here.
		/// </summary>
		public override void m_Update()
		{
			float scale = 1f;
			foreach (float mod in timescaleMods.Values)
			{
				scale *= mod;
			}
			Time.timeScale = IsPaused ? 0f : scale;
		}

		public override void Pause(object source) { pauseSources.Add(source); }

		public override void Resume(object source) { pauseSources.Remove(source); }

		public override bool ContainsPauseSource(object source) { return pauseSources.Contains(source); }

		public override void AddTimescaleMod(object source, float scale) { timescaleMods[source] = scale; }

		public override void RemoveTimescaleMod(object source) { timescaleMods.Remove(source); }
	}
}
