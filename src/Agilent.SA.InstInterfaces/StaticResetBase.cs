using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Base of objects that hold a class's static state. The class's reset method is registered with
	/// the StaticResetHandler; when ResetOnLastDispose is set it also runs when the last living
	/// instance of the class is disposed.
	/// </summary>
	public abstract class StaticResetBase : IDisposable
	{
		private static readonly object m_countLock = new object();
		private static readonly Dictionary<Type, int> m_instanceCounts = new Dictionary<Type, int>();
		private bool m_disposed;

		protected StaticResetBase()
		{
			lock (m_countLock)
			{
				int count;
				m_instanceCounts.TryGetValue(GetType(), out count);
				m_instanceCounts[GetType()] = count + 1;
			}
			StaticResetDelegate resetMethod = StaticStateResetMethod;
			if (resetMethod != null)
				StaticResetHandler.Register(GetType(), resetMethod);
		}

		/// <summary>
		/// The method that resets the static state that this object holds.
		/// </summary>
		protected abstract StaticResetDelegate StaticStateResetMethod { get; }

		/// <summary>
		/// True when the static state is to be reset once the last instance is disposed.
		/// </summary>
		protected virtual bool ResetOnLastDispose { get { return true; } }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (m_disposed)
				return;
			m_disposed = true;

			bool last;
			lock (m_countLock)
			{
				int count = m_instanceCounts[GetType()] - 1;
				m_instanceCounts[GetType()] = count;
				last = count == 0;
			}
			if (disposing && last && ResetOnLastDispose)
			{
				StaticResetDelegate resetMethod = StaticStateResetMethod;
				if (resetMethod != null)
					resetMethod();
			}
		}
	}
}
