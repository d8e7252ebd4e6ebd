using System;

namespace Briralio
{
	/// <summary>
	/// Holds the one provider of service type T. Before anything is provided, GetService creates T
	/// itself, the base provider whose members do nothing or return defaults, so callers never check
	/// for null.
	/// </summary>
	public static class ServiceLocator<T> where T : Service, new()
	{
		private static T service;

		/// <summary>
		/// Raised after every Provide, with the new provider as sender.
		/// </summary>
		public static event EventHandler OnServiceChanged;

		public static T GetService()
		{
			if (service == null) { service = new T(); }
			return service;
		}

		/// <summary>
		/// The replaced provider is cleaned up, so two providers of one type never run side by side.
		/// </summary>
		public static void Provide(T provider)
		{
			if (service != null && service != provider) { service.Cleanup(); }
			service = provider;
			OnServiceChanged.Fire(provider, EventArgs.Empty);
		}

		/// <summary>
		/// True when nothing is provided or the provider is the base class T itself.
		/// </summary>
		public static bool IsNullOrDefaultService()
		{
			return service == null || service.GetType() == typeof(T);
		}
	}
}
