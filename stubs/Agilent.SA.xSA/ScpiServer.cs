// Stands in for the instrument application's SCPI server (Agilent.SA.xSA.exe): whether SCPI commands
// are still taken. ErrorReporter blocks it when the application crashes.
using System;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.xSA
{
	public class ScpiServer : IScpiServer
	{
		private volatile bool _blocked;

		/// <summary>True once SCPI is blocked: no further command is run.</summary>
		public bool IsBlocked
		{
			get { return _blocked; }
		}

		public void BlockSCPI()
		{
			_blocked = true;
			Console.Error.WriteLine("Agilent.SA.xSA: SCPI blocked");
		}
	}
}
