/*
 * InstrumentRegistryCollection turns off parallel runs for the "Instrument registry" collection.
 * InstrumentRegistry writes values under HKEY_LOCAL_MACHINE and puts back the earlier ones on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>Tests that set the instrument's registry values run one at a time.</summary>
    [CollectionDefinition("Instrument registry", DisableParallelization = true)]
    public class InstrumentRegistryCollection
    {
    }

    /// <summary>
    /// Sets registry values under HKEY_LOCAL_MACHINE for a test and puts the old ones back after it.
    /// </summary>
    public sealed class InstrumentRegistry : IDisposable
    {
        public const string Product = @"SOFTWARE\Keysight\SignalAnalysis\xSA\";
        public const string MemoryManagement = @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management";

        /// <summary>
        /// One entry per Set call: key path, value name and the value held before it, null when
        /// there was none.
        /// </summary>
        private readonly List<Tuple<string, string, object>> _saved = new List<Tuple<string, string, object>>();

        public void Set(string keyPath, string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                _saved.Add(Tuple.Create(keyPath, name, key.GetValue(name)));
                // A null value deletes the name; passing false means no exception if it is already
                // absent.
                if (value == null)
                    key.DeleteValue(name, false);
                else
                    key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            // Restores in reverse order, so a name set twice ends with the value it had before the
            // first Set.
            for (int i = _saved.Count - 1; i >= 0; i--)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(_saved[i].Item1))
                {
                    // A null saved value means the name did not exist before, so it is deleted
                    // again.
                    if (_saved[i].Item3 == null)
                        key.DeleteValue(_saved[i].Item2, false);
                    else
                        key.SetValue(_saved[i].Item2, _saved[i].Item3);
                }
            }
        }
    }
}
