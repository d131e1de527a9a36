using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The instrument's service locator: the application hands its services in once at start-up,
	/// and the library asks for them by the contract type.
	/// </summary>
	public static class InstrumentServiceProvider
	{
		private static readonly object m_lock = new object();
		private static readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

		/// <summary>
		/// Registers the service that answers for the contract T, replacing any earlier one.
		/// Registering null takes the service away.
		/// </summary>
		public static void AddService<T>(T service) where T : class
		{
			lock (m_lock)
			{
				if (service == null)
					m_services.Remove(typeof(T));
				else
					m_services[typeof(T)] = service;
			}
		}

		/// <summary>
		/// Returns the service registered for the contract T, or null when the application has none.
		/// </summary>
		public static T GetService<T>() where T : class
		{
			object service;
			lock (m_lock)
			{
				m_services.TryGetValue(typeof(T), out service);
			}
			return service as T;
		}
	}
}
