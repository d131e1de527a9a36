/*
 * Keeps a list of int parameters in m_Data, each found by a string key, and exposes reading and
 * writing a value by key over SCPI. A short key becomes an exact key by appending LxiNames.lxiKey,
 * and reads and writes by short key go through the exact-key methods. Adds reject a duplicate
 * exact key, keep Size equal to the list count and raise ArrayAdded; Remove raises ArrayRemoved.
 * Misses are reported through LxiErrors, and value reads return -1 when no key matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.Types;
using Agilent.SA.InstInterfaces;
using System.ComponentModel;
using System.Collections;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI;
using UIAdapters = Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Only the Add methods keep exact keys unique; the indexers store without checking.
    /// </summary>
    [DesignerCategory("")]
    public class KeyedIntParameter : IntParameterArray, IKeyedParameter<int>
    {

        /// <summary>
        /// Sender is the exact key, suffix included; the args are null.
        /// </summary>
        public event EventHandler ArrayAdded;
        /// <summary>
        /// Sender is the short key passed to Remove; the args are null.
        /// </summary>
        public event EventHandler ArrayRemoved;

        public KeyedIntParameter()
            : base()
        {
            // Starts with no elements; entries appear only through the Add methods.
            m_Data = new ArrayList();

        }



        /// <summary>
        /// Returns a new, empty instance of the same runtime type; a subclass is built through
        /// Activator and needs a public parameterless constructor.
        /// </summary>
        protected override IParameterArray CreateSimilar()
        {
            if (GetType() == (typeof(KeyedIntParameter)))
            {
                return new KeyedIntParameter();
            }
            //create from type since base (KeyedIntParameter) will not take arraydata
            return Activator.CreateInstance(GetType()) as IParameterArray;
        }

        protected override bool MaintainValuesOnResize { get { return true; } }



        public new IParameter<int> this[int index]
        {
            // The cast throws InvalidCastException if the slot holds something that is not an
            // IParameter<int>.
            get { return (IParameter<int>)m_Data[index]; }
            set { m_Data[index] = value; }
        }

        IParameter IKeyedParameter.this[int index]
        {
            get { return (IParameter)m_Data[index]; }
            // A value that is not an IParameter<int> is ignored and the slot keeps its element.
            set { if (value is IParameter<int>) m_Data[index] = value; }
        }



        public void AddExactKeyedParameter(string key, IParameter<int> p)
        {
            // A duplicate posts ExactKeyExistsError and returns before p.Key, m_Data, Size or the
            // event are touched.
            if (ExactKeyedParameterExists(key))
            {
                Agilent.SA.SystemInternal.LxiErrors.ExactKeyExistsError(key);
                return;
            }
            p.Key = key;
            m_Data.Add(p);
            // Raised after the add, so Size always equals the number of listed elements.
            ++Size;

            if (ArrayAdded != null) ArrayAdded(key, null);
        }

        public bool KeyedParameterExists(string key)
        {
            return ExactKeyedParameterExists(key + LxiNames.lxiKey);
        }

        public bool ExactKeyedParameterExists(string exactKey)
        {
            // Linear scan with ordinal string equality; the first match wins.
            foreach (IParameter<int> p in m_Data)
            {
                if (p.Key == exactKey) return true;
            }
            return false;
        }


        /// <summary>
        /// Takes only a concrete IntParameter and stores it under key + LxiNames.lxiKey.
        /// </summary>
        public void AddKeyedParameter(string key, IntParameter p)
        {
            AddExactKeyedParameter(key + LxiNames.lxiKey, p);
        }

        public void AddExactKeyedIParameter(string key, IParameter p)
        {
            // Non-int parameters, null included, are dropped with no error.
            if (!(p is IParameter<int>)) return;

            AddExactKeyedParameter(key, (IParameter<int>)p);
        }

        public void AddExactKeyedParameter(string key)
        { //parameter for first element existed, was overriden (if instrument errror on this will happen
            if (ExactKeyedParameterExists(key))
            {
                Agilent.SA.SystemInternal.LxiErrors.ExactKeyExistsError(key);
                return;
            }
           
            // The new IntParameter keeps its own default; unlike the enum array, DefaultValue is
            // not copied onto it.
            IntParameter p = new IntParameter();
            p.Key = key;   
            m_Data.Add(p);
            ++Size;
            if (ArrayAdded != null) ArrayAdded(key, null);
        }


        public void AddKeyedParameter(string key)
        {

            AddExactKeyedParameter(key + LxiNames.lxiKey);
        }

        /// <summary>
        /// A missing key does nothing: no error, no Size change, no event. Removing inside the
        /// foreach is fine only because the method returns at once.
        /// </summary>
        public void Remove(string key)
        {
            //unforunately List couldn't take lamda expression (to do search) so we need to get the variable after find.

            foreach (IParameter<int> p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {//found it!
                    m_Data.Remove(p);
                    --Size;
                    if (ArrayRemoved != null) ArrayRemoved(key, null);
                    return;
                }
            }
        }



        /// <summary>
        /// Example: SetKeyedValue("A", 5) writes 5 into the element whose key is "A" +
        /// LxiNames.lxiKey.
        /// </summary>
        public void SetKeyedValue(string key, int value)
        {
            SetExactKeyedValue(key + LxiNames.lxiKey, value);
        }

        public void SetExactKeyedValue(string key, int value)
        {
            foreach (IParameter<int> p in m_Data)
            {
                if (p.Key == key)
                {//found it!
                    p.DataElement.Value = value;
                    return;
                }
            }
            // On a miss, the full exact key is reported and no value changes.
            Agilent.SA.SystemInternal.LxiErrors.InvalidExactKeyError(key);
        }

        public IParameter GetExactKeyedIParameter(string key)
        {
            return GetExactKeyedParameter(key);           
        }
        public IParameter<int> GetExactKeyedParameter(string key)
        {
            foreach (IParameter<int> p in m_Data)
            {
                if (p.Key == key)
                {
                    return p;
                }
            }
            // A miss reports the error and returns null, so callers must check the result.
            Agilent.SA.SystemInternal.LxiErrors.InvalidExactKeyError(key);
            return null;
        }

        public IParameter GetKeyedIParameter(string key)
        {
            return GetKeyedParameter(key);
        }
        public IParameter<int> GetKeyedParameter(string key)
        {
            return GetExactKeyedParameter(key + LxiNames.lxiKey);
        }   

        public int GetKeyedValue(string key)
        {
            return GetExactKeyedValue(key + LxiNames.lxiKey);
        }
        public int GetExactKeyedValue(string key)
        {
            foreach (IParameter<int> p in m_Data)
            {
                if (p.Key == key)
                {
                    return p.Value;
                }
            }
            Agilent.SA.SystemInternal.LxiErrors.InvalidExactKeyError(key);
            // A miss returns -1, the same as a stored -1; use ExactKeyedParameterExists to tell
            // them apart.
            return -1;
        }



        /// <summary>
        /// Empty override: no work is done when the SCPI node is created.
        /// </summary>
        protected override void OnCreatingScpiNode(CdfExtensions.SANumericSuffixDataElement numericSuffix)
        {
            
        }

        private delegate int GetKeyedValueDelegate(string key);

        /// <summary>
        /// The query takes one string key and answers one int: QueryUIAction passes keyParam to
        /// GetKeyedValue and writes the result into valueParam, which starts at 0.
        /// </summary>
        protected override ScpiQuery OnCreateScpiQuery(ScpiParameterArray parameterArray, CdfExtensions.SANumericSuffixDataElement
    numericSuffixDataElement)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter keyParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            ScpiNumericParameter<int> valueParam = new ScpiNumericParameter<int>(new Keysight.Ccl.Api.UI.IntDataElement(0));
            return new ScpiQuery(new ScpiParameter[] { keyParam },
                                  new UIAdapters.QueryUIAction((GetKeyedValueDelegate)GetKeyedValue,
                                                                        valueParam.DataElement,
                                                                        new IScpiSetting[] { keyParam.DataElement }),
                                  new ScpiParameter[] { valueParam });

        }

        /// <summary>
        /// Gives SetKeyedValue a fixed signature so it can be wrapped for the command adapter.
        /// </summary>
        private delegate void SetKeyedValueDelegate(string key, int value);

        /// <summary>
        /// The command takes the key first and the int value second, and CommandUIAction passes
        /// both data elements, in that order, to SetKeyedValue.
        /// </summary>
        protected override Keysight.SA.Data.CdfExtensions.SAScpiCommand OnCreateScpiCommand(ScpiParameterArray parameterArray, CdfExtensions.SANumericSuffixDataElement
    numericSuffixDataElement)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter keyParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            ScpiNumericParameter<int> valueParam = new ScpiNumericParameter<int>(new Keysight.Ccl.Api.UI.IntDataElement(0));
            return new CdfExtensions.SAScpiCommand(new ImmediateAction(), new ScpiParameter[] { keyParam, valueParam },
                                  new UIAdapters.CommandUIAction((SetKeyedValueDelegate)SetKeyedValue,
                                                                        null,
                                                                        new IScpiSetting[] { keyParam.DataElement, valueParam.DataElement })

                );
 }
    }
}
