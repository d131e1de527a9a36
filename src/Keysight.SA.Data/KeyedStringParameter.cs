/*
 * Keeps a list of string parameters in m_Data, each found by a string key, and exposes reading and
 * writing a value by key over SCPI. A short key becomes an exact key by appending LxiNames.lxiKey.
 * Adds reject a duplicate exact key, keep Size equal to the list count and raise ArrayAdded;
 * Remove raises ArrayRemoved. Set and parameter lookups go through the exact-key methods, and
 * GetKeyedValue scans the list itself and returns a fixed text on a miss.
 */
using System;
using System.Collections.Generic;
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
    public class KeyedStringParameter : StringParameterArray, IKeyedParameter<string>
    {
        /// <summary>
        /// Sender is the exact key, suffix included; the args are null.
        /// </summary>
        public event EventHandler ArrayAdded;
        /// <summary>
        /// Sender is the short key passed to Remove; the args are null.
        /// </summary>
        public event EventHandler ArrayRemoved;

      

      

        /// <summary>
        /// Returns a new, empty instance of the same runtime type; a subclass is built through
        /// Activator and needs a public parameterless constructor.
        /// </summary>
        protected override IParameterArray CreateSimilar()
        {
            if (GetType() == (typeof(KeyedStringParameter)))
            {
                return new KeyedStringParameter();
            }
            return Activator.CreateInstance(GetType()) as IParameterArray;//if override
        }

        protected override bool MaintainValuesOnResize { get { return true; } }

       
        public new IParameter<string> this[int index]
        {
            // The cast throws InvalidCastException if the slot holds something that is not an
            // IParameter<string>.
            get { return (IParameter<string>)m_Data[index]; }
            set { m_Data[index] = value; }
        }

        IParameter IKeyedParameter.this[int index]
        {
            get { return (IParameter)m_Data[index]; }
            // A value that is not an IParameter<string> is ignored and the slot keeps its element.
            set { if (value is IParameter<string>) m_Data[index] = value; }
        }

        public KeyedStringParameter()
            : base()
        {
            // Starts with no elements; entries appear only through the Add methods.
            m_Data = new ArrayList();

        }
        public bool KeyedParameterExists(string key)
        {
            // Example: key "A" is looked up as "A" + LxiNames.lxiKey.
            return ExactKeyedParameterExists(key+LxiNames.lxiKey);
        }

        public bool ExactKeyedParameterExists(string exactKey)
        {
            // Linear scan with ordinal string equality; the first match wins.
            foreach (IParameter<string> p in m_Data)
            {
                if (p.Key == exactKey) return true;
            }
            return false;
        }

        public void AddExactKeyedIParameter(string key, IParameter p)
        {
            // Non-string parameters, null included, are dropped with no error.
            if (!(p is IParameter<string>)) return; 

            AddExactKeyedParameter(key, (IParameter<string>)p);
        }

        public void AddExactKeyedParameter(string key, IParameter<string> p)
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

       

        /// <summary>
        /// Takes only a concrete StringParameter and stores it under key + LxiNames.lxiKey.
        /// </summary>
        public void AddKeyedParameter(string key, StringParameter p)
        {

            AddExactKeyedParameter(key + LxiNames.lxiKey, p);
        }

      

        

        public void AddExactKeyedParameter(string key)
        {
            if (ExactKeyedParameterExists(key))
            { //parameter for first element existed, was overriden (if instrument errror on this will happen
                Agilent.SA.SystemInternal.LxiErrors.ExactKeyExistsError(key);
                return;
            }

            // The new StringParameter keeps its own default; DefaultValue is not copied onto it.
            StringParameter p = new StringParameter();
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

            foreach (IParameter<string> p in m_Data)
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

      
       

        public void SetKeyedValue(string key, string value)
        {
            SetExactKeyedValue(key + LxiNames.lxiKey, value);
        }

        /// <summary>
        /// A miss reports the full exact key through LxiErrors and changes nothing.
        /// </summary>
        public void SetExactKeyedValue(string key, string value)
        {
            foreach (IParameter<string> p in m_Data)
            {
                if (p.Key == key)
                {//found it!
                    p.DataElement.Value = value;
                    return;
                }
            }

            Agilent.SA.SystemInternal.LxiErrors.InvalidExactKeyError(key);
        }
        public IParameter GetExactKeyedIParameter(string key)
        {
            return GetExactKeyedParameter(key);
        }
        public IParameter<string> GetExactKeyedParameter(string key)
        {
            foreach (IParameter<string> p in m_Data)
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
        public IParameter<string> GetKeyedParameter(string key)
        {
            return GetExactKeyedParameter(key + LxiNames.lxiKey);
        }

        /// <summary>
        /// Matches on key + LxiNames.lxiKey directly instead of going through
        /// GetExactKeyedParameter, so a miss is reported with the short key.
        /// </summary>
        public string GetKeyedValue(string key)
        {
            foreach (IParameter<string> p in m_Data)
            {
                if (p.Key == key + LxiNames.lxiKey)
                {//found it!
                    return p.Value;
                }
            }
            Agilent.SA.SystemInternal.LxiErrors.InvalidKeyError(key);
            // A miss returns this fixed text, which a caller cannot tell apart from a stored value
            // with the same text.
            return "Invalid key!";
        }


        /// <summary>
        /// Empty override: no work is done when the SCPI node is created.
        /// </summary>
        protected override void OnCreatingScpiNode(CdfExtensions.SANumericSuffixDataElement numericSuffix)
        {

        }
        /// <summary>
        /// These delegate types give the GetKeyedValue and SetKeyedValue method groups a fixed
        /// signature to be wrapped as.
        /// </summary>
        private delegate string GetKeyedValueDelegate(string key);
        private delegate void SetKeyedValueDelegate(string key, string value);
        
        /// <summary>
        /// The query takes one string key and answers one string: QueryUIAction passes keyParam to
        /// GetKeyedValue and writes the result into valueParam.
        /// </summary>
        protected override ScpiQuery OnCreateScpiQuery(ScpiParameterArray parameterArray, CdfExtensions.SANumericSuffixDataElement
    numericSuffixDataElement)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter keyParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            Keysight.Ccl.Api.UI.Scpi.StringParameter valueParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            return new ScpiQuery(new ScpiParameter[] { keyParam },
                                  new UIAdapters.QueryUIAction((GetKeyedValueDelegate)GetKeyedValue,
                                                                        valueParam.DataElement,
                                                                        new IScpiSetting[] { keyParam.DataElement }),
                                  new ScpiParameter[] { valueParam });

        }

        /// <summary>
        /// The command takes the key first and the value second, and CommandUIAction passes both
        /// data elements, in that order, to SetKeyedValue.
        /// </summary>
        protected override  CdfExtensions.SAScpiCommand OnCreateScpiCommand(ScpiParameterArray parameterArray, CdfExtensions.SANumericSuffixDataElement
    numericSuffixDataElement)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter keyParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            Keysight.Ccl.Api.UI.Scpi.StringParameter valueParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            return new CdfExtensions.SAScpiCommand(new ImmediateAction(), new ScpiParameter[] { keyParam, valueParam },
                                  new UIAdapters.CommandUIAction((SetKeyedValueDelegate)SetKeyedValue,
                                                                        null,
                                                                        new IScpiSetting[] { keyParam.DataElement, valueParam.DataElement })
                );
        }
    }
}
