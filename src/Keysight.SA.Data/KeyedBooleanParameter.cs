using System.ComponentModel;
using System;
using System.Collections;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data.CdfExtensions;
using Keysight.SA.Hooks;


namespace Keysight.SA.Data
{
    /// <summary>
    /// Boolean array whose elements are found by string key. Methods without "Exact" take a base
    /// key and append LxiNames.lxiKey. "Exact" methods compare the key exactly as given.
    /// </summary>
    [DesignerCategory("")]
    public class KeyedBooleanParameter : BooleanParameterArray, IKeyedParameter<bool>
    {
        /// <summary>
        /// Raised after an element is appended, with the exact key as sender and null event args.
        /// </summary>
        public event EventHandler ArrayAdded;
        public event EventHandler ArrayRemoved;

        public KeyedBooleanParameter()
        {
            m_Data = new ArrayList();
        }

        /// <summary>
        /// Derived types are built through Activator.CreateInstance, so they need a public
        /// parameterless constructor.
        /// </summary>
        protected override IParameterArray CreateSimilar()
        {
            if (GetType() == typeof (KeyedBooleanParameter))
                return new KeyedBooleanParameter();
            else
                return Activator.CreateInstance(GetType()) as IParameterArray;
        }

        protected override bool MaintainValuesOnResize
        {
            get { return true; }
        }

        /// <summary>
        ///     Returns true if the specified key exists.
        /// </summary>
        public bool KeyedParameterExists(string key)
        {
            return ExactKeyedParameterExists(key + LxiNames.lxiKey);
        }

        /// <summary>
        /// Linear scan with ordinal string equality; an empty array returns false.
        /// </summary>
        public bool ExactKeyedParameterExists(string exactKey)
        {
            foreach (IParameter p in m_Data)
            {
                if (p.Key == exactKey)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Adds a exact keyed boolean parameter to the array
        ///     This method assumes that the caller passes us a fully qualified key i.e has the postfix _KEY
        /// </summary>
        /// <param name="key">fully qualified keyname for the bool parameter</param>
        /// <param name="p">parameter to be added to the array</param>
        public void AddExactKeyedParameter(string key, IParameter<bool> p)
        {
            // The key is written onto the parameter with no duplicate check, unlike
            // AddExactKeyedParameter(string). With duplicates, lookups find the first match.
            p.Key = key;
            m_Data.Add(p);
            // Size is kept equal to the number of entries in m_Data.
            Size++;

            if (ArrayAdded != null)
            {
                ArrayAdded(key, null);
            }
        }

        /// <summary>
        ///     Adds a exact keyed boolean parameter to the array
        ///     This method assumes that the caller passes us a fully qualified key i.e has the postfix _KEY
        /// </summary>
        /// <param name="key"></param>
        public void AddExactKeyedIParameter(string key, IParameter p)
        {
            // Parameters that are not IParameter<bool> are ignored without an error.
            if (p is IParameter<bool>)
                AddExactKeyedParameter(key, (IParameter<bool>) p);
        }

        /// <summary>
        ///     AddKeyedParameter
        ///     This method only accepts a base key name, e.g pass BW not BW_KEY and we'll add the postfix. This is to simulate legacy behavior.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="p"></param>
        public void AddKeyedParameter(string key, BooleanParameter p)
        {
            AddExactKeyedParameter(key + LxiNames.lxiKey, p);
        }

        /// <summary>
        ///     Adds a boolean parameter to the array
        ///     This method assumes that the caller passes us a fully qualified key i.e has the postfix _KEY
        /// </summary>
        /// <param name="key">fully qualified keyname for the bool parameter</param>
        public void AddExactKeyedParameter(string key)
        {
            // A duplicate key is reported and nothing is added.
            if (ExactKeyedParameterExists(key))
            {
                LxiErrors.ExactKeyExistsError(key);
                return;
            }

            BooleanParameter p = new BooleanParameter();
            p.Key = key;
            m_Data.Add(p);
            Size++;

            if (ArrayAdded != null)
            {
                ArrayAdded(key, null);
            }
        }

        /// <summary>
        ///     Adds a keyed boolean parameter to the array
        ///     This method only accepts a base key name, e.g pass BW not BW_KEY and we'll add the postfix
        /// </summary>
        /// <param name="key"></param>
        public void AddKeyedParameter(string key)
        {
            AddExactKeyedParameter(key + LxiNames.lxiKey);
        }

        /// <summary>
        ///     Removes a keyed boolean parameter from the array
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            // Every element must be a BooleanParameter, because the foreach casts each one. The
            // break right after Remove matters: going on with an ArrayList enumerator after the
            // list changes throws InvalidOperationException.
            foreach (BooleanParameter p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {
                    m_Data.Remove(p);
                    Size--;

                    if (ArrayRemoved != null)
                    {
                        // The sender here is the base key, while ArrayAdded receives the exact
                        // key.
                        ArrayRemoved(key, null);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Replacing an element through the indexer neither sets its Key nor changes Size.
        /// </summary>
        new public IParameter<bool> this[int index]
        {
            get { return (IParameter<bool>) m_Data[index]; }
            set { m_Data[index] = value; }
        }

        #region IKeyedInterface

        #region ExactIKeyedInterface

        IParameter IKeyedParameter.this[int index]
        {
            get { return (IParameter) m_Data[index]; }
            set
            {
                // Values that are not IParameter<bool> are ignored.
                if (value is IParameter<bool>)
                    m_Data[index] = value;
            }
        }

        /// <summary>
        ///     Sets the value of the keyed element
        /// </summary>
        public void SetKeyedValue(string key, bool value)
        {
            // An unknown key is reported with the base key and nothing changes.
            foreach (BooleanParameter p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {
                    p.Value = value;
                    return;
                }
            }

            LxiErrors.InvalidKeyError(key);
        }

        /// <summary>
        ///     Sets the value of the keyed element
        /// </summary>
        public void SetKeyedValue(string key, OnOffValue value)
        {
            // Only OnOffValue.On maps to true; every other value maps to false.
            bool b = false;
            if (value == OnOffValue.On)
            {
                b = true;
            }
            foreach (BooleanParameter p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {
                    p.Value = b;
                    return;
                }
            }

            LxiErrors.InvalidKeyError(key);
        }

        public IParameter GetExactKeyedIParameter(string key)
        {
            return GetExactKeyedParameter(key);
        }

        public IParameter<bool> GetExactKeyedParameter(string key)
        {
            // Every element needs a non-null Key, since Equals is called on it.
            foreach (BooleanParameter p in m_Data)
            {
                if (p.Key.Equals(key))
                {
                    return p;
                }
            }

            // A missing key is reported and null is returned, so callers must check.
            LxiErrors.InvalidExactKeyError(key);
            return null;
        }

        public IParameter GetKeyedIParameter(string key)
        {
            return GetKeyedParameter(key);
        }

        public IParameter<bool> GetKeyedParameter(string key)
        {
            return GetExactKeyedParameter(key + LxiNames.lxiKey);
        }

        #endregion

        public bool GetKeyedValue(string key)
        {
            return GetExactKeyedValue(key + LxiNames.lxiKey);
        }

        public bool GetExactKeyedValue(string key)
        {
            foreach (BooleanParameter p in m_Data)
            {
                if (p.Key == key)
                {
                    return p.Value;
                }
            }

            // A missing key returns false, which cannot be told apart from a stored false.
            LxiErrors.InvalidExactKeyError(key);
            return false;
        }

        #endregion
        #region Scpi Overrides
        /// <summary>
        /// No numeric-suffix node is created for this array.
        /// </summary>
        protected override void OnCreatingScpiNode(SANumericSuffixDataElement numericSuffix)
        {
        }

        /// <summary>
        ///     Called by the base class to allow derived class to create query methods using new methods of ScpiProvider
        /// </summary>
        /// <returns></returns>
        protected override ScpiQuery OnCreateScpiQuery(ScpiParameterArray parameterArray, SANumericSuffixDataElement numericSuffixDataElement)
        {
            // The query takes one string key, resolves it through GetKeyedValue (base key, suffix
            // appended) and returns the bool.
            Ccl.Api.UI.Scpi.StringParameter keyParam = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement(""));
            BoolParameter returnVal = new BoolParameter(new BooleanDataElement(false));//ReturnValue
            GetKeyedValueDelegate nameCallback = GetKeyedValue;

            ScpiQuery query = new ScpiQuery(new ScpiParameter[] { keyParam},
                                            new QueryUIAction(nameCallback, returnVal.DataElement, new DataElement[] { keyParam.DataElement }),
                                            new ScpiParameter[] { returnVal });

            return query;
        }

        /// <summary>
        ///     Called by the base class to allow derived class to create command methods using new methods of ScpiProvider
        /// </summary>
        /// <returns></returns>
        protected override SAScpiCommand OnCreateScpiCommand(ScpiParameterArray parameterArray, SANumericSuffixDataElement numericSuffixDataElement)
        {
            Ccl.Api.UI.Scpi.StringParameter keyParam = new Ccl.Api.UI.Scpi.StringParameter(new StringDataElement(""));
            // The command takes a key and On/Off and routes both to SetKeyedValue(string,
            // OnOffValue).
            HookEnumBoolScpiParameter param = new HookEnumBoolScpiParameter(new EnumDataElement(OnOffValue.Off), OnOffValue.On, OnOffValue.Off);
            SetKeyedValueDelegate setCallback = SetKeyedValue;

            SAScpiCommand command = new SAScpiCommand(new ImmediateAction(), new ScpiParameter[] {keyParam, param},
                                                           new CommandUIAction(setCallback, null, new DataElement[] {keyParam.DataElement, param.DataElement }));

            return command;
        }
        /// <summary>
        /// Delegate to get the value of a KeyedBoolean parameter
        /// </summary>
        /// <param name="key">Key of the keyedBoolean parameter to get the value</param>
        /// <returns>The value of the keyedBoolean parameter</returns>
        private delegate bool GetKeyedValueDelegate(string key);

        /// <summary>
        /// Delegate to set the value of a KeyedBoolean parameter
        /// </summary>
        /// <param name="key">Key of the keyedBoolean parameter to set the value</param>
        /// <param name="value">The new value of the keyedBoolean parameter</param>
        private delegate void SetKeyedValueDelegate(string key, OnOffValue value );
        #endregion
    }
}
