// Stands in for the instrument application's active database (Agilent.SA.xSA.exe): the platform values of the
// current configuration (center frequency clip limits per input), read from the simulated instrument's table.
using System.Collections;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.xSA
{
	public class ActiveDatabase : IActiveDatabase
	{
		private readonly Hashtable _table;

		public ActiveDatabase(Hashtable table)
		{
			_table = table;
		}

		public object this[string key]
		{
			get { return _table[key]; }
		}
	}
}
