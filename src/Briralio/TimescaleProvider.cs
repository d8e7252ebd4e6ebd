namespace Briralio
{
	/// <summary>
	/// The time-scale service: pause sources and per-source scale mods that decide Time.timeScale.
	/// This base is the default that never pauses and leaves the time scale alone.
	/// </summary>
	public class TimescaleProvider : Service
	{
		public TimescaleProvider() : base() { }

		public override void Cleanup() { }

		public virtual bool IsPaused { get { return false; } }

		public virtual void m_Update() { }

		public virtual void Pause(object source) { }

		public virtual void Resume(object source) { }

		public virtual bool ContainsPauseSource(object source) { return false; }

		public virtual void AddTimescaleMod(object source, float scale) { }

		public virtual void RemoveTimescaleMod(object source) { }
	}
}
