using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Keeps, per class, the method that resets the class's static state, so that the application
	/// can bring every class back to its first-use state at once (for example between sessions).
	/// </summary>
	public static class StaticResetHandler
	{
		private static readonly object m_lock = new object();
		private static readonly Dictionary<Type, StaticResetDelegate> m_resetMethods = new Dictionary<Type, StaticResetDelegate>();

		/// <summary>
		/// Registers the reset method of the given class; a later registration for the same class replaces it.
		/// </summary>
		public static void Register(Type type, StaticResetDelegate resetMethod)
		{
			lock (m_lock)
			{
				m_resetMethods[type] = resetMethod;
			}
		}

		/// <summary>
		/// Calls every registered reset method once, in the order the classes registered.
		/// </summary>
		public static void ResetAll()
		{
			List<StaticResetDelegate> resetMethods;
			lock (m_lock)
			{
				resetMethods = new List<StaticResetDelegate>(m_resetMethods.Values);
			}
			foreach (StaticResetDelegate resetMethod in resetMethods)
			{
				if (resetMethod != null)
					resetMethod();
			}
		}
	}
}
