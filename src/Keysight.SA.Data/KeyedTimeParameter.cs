/*
 * Holds time parameters that are found by string key. Keyed calls append LxiNames.lxiKey to the
 * caller's key, while exact calls use the key as given. Adding and removing elements updates Size
 * and raises ArrayAdded or ArrayRemoved, with the key as sender and null arguments. The SCPI query
 * and command take a string key plus a time value and route through GetKeyedValue and
 * SetKeyedValue, so SCPI keys always receive the suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data.CdfExtensions;
using System.Runtime.Versioning;

namespace Keysight.SA.Data
{
    [DesignerCategory("")]
    public class KeyedTimeParameter : TimeParameterArray, IKeyedParameter<double>
    {
        public event EventHandler ArrayAdded;
        public event EventHandler ArrayRemoved;

        /// <summary>
        /// Number of fixed-accuracy digits for the SCPI time elements; it is read when the SCPI
        /// nodes are built, so later changes affect only nodes created afterwards.
        /// </summary>
        int m_accuracy = 6;

        public int Accuracy { get { return m_accuracy;} set { m_accuracy = value; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public KeyedTimeParameter()
        {
            // Elements are stored untyped and are cast to the expected parameter interface on each
            // access.
            m_Data = new ArrayList();
        }

        protected override IParameterArray CreateSimilar()
        {
            // Subclasses are built through Activator, which needs a public parameterless
            // constructor.
            if (GetType() == typeof(KeyedTimeParameter))
            {
                return new KeyedTimeParameter();
            }

            return Activator.CreateInstance(GetType()) as IParameterArray;
        }


        /// <summary>
        /// Array can never be resized with data loss
        /// </summary>
        protected override bool MaintainValuesOnResize
        {
            get { return true; }
        }


        /// <summary>
        /// Indexer for this array.
        /// </summary>
        public new IParameter<double> this[int index]
        {
            get { return (IParameter<double>)(m_Data[index]); }
            set { m_Data[index] = value; }
        }

         IParameter IKeyedParameter.this[int index]
        {
            get { return (IParameter)(m_Data[index]);}
            // Values that are not IParameter<double> are silently ignored rather than stored.
            set { if( value is IParameter<double>)  m_Data[index] = value; }
        }        

        /// <summary>
        /// Checks whether key array exists.
        /// </summary>
        /// <param name="key">The key of array</param>
        public bool KeyedParameterExists(string key)
        {
            return ExactKeyedParameterExists(key + LxiNames.lxiKey);
        }

        /// <summary>
        /// Checks whether exactKey array exists.
        /// </summary>
        /// <param name="exactKey">The Exact key of array</param>
        public bool ExactKeyedParameterExists(string exactKey)
        {
            // Linear scan that returns on the first match; each element is cast to ISetting to
            // read its key.
            foreach (IParameter<double> p in m_Data)
            {
                if (((ISetting) p).Key == exactKey)
                {
                    return true;
                }
            }
            return false;
        }


         /// <summary>
        /// Adds expected parameter to an array with specified key
        /// </summary>
        /// <param name="key">Key of array</param>
        /// <param name="p">parameter</param>
        public void AddExactKeyedIParameter(string key, IParameter p)
        {
            // Parameters that are not IParameter<double> are dropped without an error.
            if (p is IParameter<double> )
            AddExactKeyedParameter(key, (IParameter<double>)p);
        }

        /// <summary>
        /// Adds expected parameter to an array with specified key
        /// </summary>
        /// <param name="key">Key of array</param>
        /// <param name="p">parameter</param>
        public void AddExactKeyedParameter(string key, IParameter<double> p)
        {
            ((ISetting) p).Key = key;

            // Unlike the key-only overload, this one does not check for duplicates, so a repeated
            // key adds a second element and lookups then find the first.
            m_Data.Add(p);
            Size++;

            if (ArrayAdded != null)
            {
                // Handlers receive the key string as sender and a null EventArgs.
                ArrayAdded(key, null);
            }
        }

        /// <summary>
        /// Adds a default parameter to an array with specified key
        /// </summary>
        /// <param name="key">Key of array</param>
        /// <param name="p">parameter</param>
        public void AddKeyedParameter(string key, TimeParameter p)
        {
            AddExactKeyedParameter(key + LxiNames.lxiKey, p);
        }

        /// <summary>
        /// Adds expected parameter to an array with specified key
        /// </summary>
        /// <param name="exactKey">ExactKey of array</param>
        public void AddExactKeyedParameter(string key)
        {
            // A duplicate key is reported through LxiErrors and nothing is added.
            if (ExactKeyedParameterExists(key))
            {
                LxiErrors.ExactKeyExistsError(key);
                return;
            }

            // New elements get a lower limit of zero.
            TimeParameter p = new TimeParameter();
            p.MinValue = 0;
            p.Key = key;
            m_Data.Add(p);
            Size++;

            if (ArrayAdded != null)
            {
                ArrayAdded(key, null);
            }
        }

        /// <summary>
        /// Adds a default parameter to an array with specified key
        /// </summary>
        /// <param name="exactKey">ExactKey of array</param>
        public void AddKeyedParameter(string key)
        {
            AddExactKeyedParameter(key + LxiNames.lxiKey);
        }

        /// <summary>
        /// Remove parameter in an array by key.
        /// </summary>
        public void Remove(string key)
        {
            // Returning right after Remove matters, because continuing the foreach over a modified
            // ArrayList would throw. An unknown key removes nothing and raises no error.
            foreach (TimeParameter p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {
                    m_Data.Remove(p);
                    Size--;

                    if (ArrayRemoved != null)
                    {
                        ArrayRemoved(key, null);
                    }
                    return;
                }
            }
        }

        public void SetKeyedValue(string key, double value)
        {
             SetExactKeyedValue(key + LxiNames.lxiKey, value);
        }

        public void SetExactKeyedValue(string key, double value)
        {
            foreach (TimeParameter p in m_Data)
            {
                if (p.Key == key)
                {
                    // Writes through the data element rather than the parameter; an unknown key
                    // falls through to InvalidExactKeyError.
                    p.DataElement.Value = value;
                    return;
                }
            }
            LxiErrors.InvalidExactKeyError(key);
        }

        public void SetExactKeyedDefaultValue(string key, double defaultValue)
        {
            foreach (TimeParameter p in m_Data)
            {
                if (p.Key == key)
                {
                    p.DefaultValue = defaultValue;
                    return;
                }
            }
            LxiErrors.InvalidExactKeyError(key);
        }

        public IParameter GetExactKeyedIParameter(string key)
        {
            return GetExactKeyedParameter(key);
        }

        /// <summary>
        /// Get linked TimeParameter in an array by exactKey
        /// </summary>
        public IParameter<double> GetExactKeyedParameter(string key)
        {
            foreach (TimeParameter p in m_Data)
            {
                if (p.Key == key)
                {
                    return p;
                }
            }
            // Returns null if the error report comes back without throwing.
            LxiErrors.InvalidExactKeyError(key);
            return null;
        }

        public IParameter GetKeyedIParameter(string key)
        {
            return GetKeyedParameter(key);
        }

        /// <summary>
        /// Get linked TimeParameter in an array by key
        /// </summary>
        public IParameter<double> GetKeyedParameter(string key)
        {
            return GetExactKeyedParameter(key + LxiNames.lxiKey);
        }

        public double GetKeyedValue(string key)
        {
            foreach (TimeParameter p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {
                    return p.DataElement.Value;
                }
            }
            // The error reports the caller's unsuffixed key, and -1 is returned if the report does
            // not throw.
            LxiErrors.InvalidKeyError(key);
            return -1;
        }

        protected override void OnCreatingScpiNode(SANumericSuffixDataElement numericSuffix)
        {
            // nothing to do
        }

        protected override ScpiQuery OnCreateScpiQuery(ScpiParameterArray parameterArray,
            SANumericSuffixDataElement numericSuffixDataElement)
        {
            // The query reads a key string and answers with a time value formatted to m_accuracy
            // fixed digits.
            Keysight.Ccl.Api.UI.Scpi.StringParameter strParm = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new StringDataElement(""));
            Ccl.Api.UI.Scpi.QuantityParameter doubleParm = new Ccl.Api.UI.Scpi.QuantityParameter(new TimeDataElement(0.0, AccuracyFactory.Fixed(m_accuracy)));

            GetKeyedValueDelegate getKeyedValueDelegate = new GetKeyedValueDelegate(GetKeyedValue);

            QueryUIAction queryUI = new QueryUIAction(getKeyedValueDelegate, doubleParm.DataElement,
                                                      new DataElement[] { strParm.DataElement });

            ScpiParameter[] paramsIn = new ScpiParameter[] { strParm };
            ScpiParameter[] paramsOut = new ScpiParameter[] { doubleParm };

            return new ScpiQuery(paramsIn, queryUI, paramsOut);
        }

        protected override SAScpiCommand OnCreateScpiCommand(ScpiParameterArray parameterArray,
            SANumericSuffixDataElement numericSuffixDataElement)
        {
             Keysight.Ccl.Api.UI.Scpi.StringParameter strParm = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new StringDataElement(""));
            Ccl.Api.UI.Scpi.QuantityParameter doubleParm = new Ccl.Api.UI.Scpi.QuantityParameter(new TimeDataElement(0.0, AccuracyFactory.Fixed(m_accuracy)));

            // The command binds a key and a time value to SetKeyedValue, so the lxi suffix is
            // appended to the SCPI key.
            SetKeyedValueDelegate setKeyedValueDelegate = new SetKeyedValueDelegate(SetKeyedValue);
            CommandUIAction setUI = new CommandUIAction(setKeyedValueDelegate, null,
                                                        new DataElement[] { strParm.DataElement, doubleParm.DataElement });

            ScpiParameter[] paramsIn = new ScpiParameter[] { strParm, doubleParm };

            ImmediateAction action = new ImmediateAction();
            return new SAScpiCommand(action, paramsIn, setUI);
       }

        /// <summary>
        /// These signatures must match GetKeyedValue and SetKeyedValue for the UI actions above.
        /// </summary>
        private delegate double GetKeyedValueDelegate(string key);

        private delegate void SetKeyedValueDelegate(string key, double value);
    }
}
