namespace Briralio
{
	/// <summary>
	/// Base of every service provider. The provider base classes derive from it directly and act as
	/// the do-nothing default that ServiceLocator hands out until a real provider is given.
	/// </summary>
	public class Service : IService
	{
		public Service() { }

		public virtual string m_Name { get { return GetType().Name; } }

		/// <summary>
		/// Releases what the provider holds (listeners, GameObjects) when it is replaced or the game ends.
		/// </summary>
		public virtual void Cleanup() { }
	}
}
