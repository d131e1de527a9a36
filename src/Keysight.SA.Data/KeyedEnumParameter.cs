/*
 * Keeps a list of enum parameters in m_Data, each found by a string key, and exposes reading and
 * writing a value by key over SCPI. A short key becomes an exact key by appending LxiNames.lxiKey,
 * and the exact-key methods take that full form directly. Each add rejects an exact key that is
 * already listed, stores the element, raises Size so the base count follows m_Data, and raises
 * ArrayAdded. Remove undoes this and raises ArrayRemoved. Lookups scan m_Data in order and report
 * an error when nothing matches.
 */
using System;
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using System.ComponentModel;
using System.Collections;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI;
using UIAdapters = Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Elements are reached by key as well as by position; only the Add methods keep exact keys
    /// unique, the indexers do not check them.
    /// </summary>
    [DesignerCategory("")]
    public class KeyedEnumParameter<TEnum> : EnumParameterArray<TEnum>, IKeyedParameter<TEnum> where TEnum : struct, IComparable, IFormattable
    {
        /// <summary>
        /// Raised after an add; the sender is the exact key, suffix included, and the event args
        /// are null.
        /// </summary>
        public event EventHandler ArrayAdded;
        /// <summary>
        /// Raised after Remove deletes an element; the sender is the short key as passed, without
        /// the suffix, and the args are null.
        /// </summary>
        public event EventHandler ArrayRemoved;
         
          public KeyedEnumParameter()
            : base() 
        {
            // Starts with no elements; entries appear only through the Add methods.
            m_Data = new ArrayList(); //empty array
        }

    public KeyedEnumParameter(EnumMemberInfoHashtable members, bool wrapAround) : base(members, wrapAround)
    {
        // Same empty start as the parameterless constructor; members and wrapAround go to the
        // base.
        m_Data = new ArrayList();//empty array
    }
      
         
          /// <summary>
          /// Returns a new, empty instance of the same runtime type. The exact type gets a fresh
          /// member table built from TEnum and keeps this WrapAround; a subclass is built through
          /// Activator, so it needs a public parameterless constructor or CreateInstance throws.
          /// </summary>
          protected override IParameterArray CreateSimilar()
          {
           
              // if it is a KeyedEnumParameter<TEnum>, then 
            if (this.GetType() == typeof(KeyedEnumParameter<TEnum>))
            {
                EnumMemberInfoHashtable newEnumInfo = new EnumMemberInfoHashtable(typeof(TEnum), null);
                return new KeyedEnumParameter<TEnum>(newEnumInfo, this.WrapAround);
            }
            // user override
            return  Activator.CreateInstance(this.GetType()) as IParameterArray;
        }

          protected override bool MaintainValuesOnResize { get { return true; } }
        
        /// <summary>
        /// The setter ignores a value that is not an IParameter&lt;TEnum&gt; and leaves the slot
        /// unchanged.
        /// </summary>
        IParameter IKeyedParameter.this[int index]
        {
            get { return (IParameter)this.m_Data[index]; }
            set { if (value is IParameter<TEnum>) m_Data[index] = value; }
        }

        /// <summary>
        /// Positional access; the setter stores any value, null included, without comparing its key
        /// to the other elements.
        /// </summary>
        public new IParameter<TEnum> this[int index]
        {
            get { return (IParameter<TEnum>)m_Data[index]; }
            set { m_Data[index] = value; }
        }

        /// <summary>
        /// Example: key "X" is looked up as the exact key "X" + LxiNames.lxiKey.
        /// </summary>
        public bool KeyedParameterExists(string key)
        {
            return ExactKeyedParameterExists(key + LxiNames.lxiKey);
        }

        /// <summary>
        /// Linear scan with ordinal string equality; the typed foreach throws InvalidCastException
        /// if an element is not an IParameter&lt;TEnum&gt;.
        /// </summary>
        public bool ExactKeyedParameterExists(string exactKey)
        {
            foreach (IParameter<TEnum> eParam in m_Data)
            {
                if (eParam.Key == exactKey) return true;
            }
            return false;
        }

        public void AddExactKeyedIParameter(string key, IParameter p)
        {
            // Only IEnumParameter<TEnum> values are added; anything else, null included, returns
            // with no error and no change.
            if (!(p is IEnumParameter<TEnum>)) return;
            AddExactKeyedParameter(key, (IEnumParameter<TEnum>)p);
         }

        public void AddExactKeyedParameter(string key, IParameter<TEnum> p)
        {
            // A duplicate posts ExactKeyExistsError and returns before p.Key, m_Data, Size or the
            // event are touched.
            if (ExactKeyedParameterExists(key))
            {
                Agilent.SA.SystemInternal.LxiErrors.ExactKeyExistsError(key);
                return;
            }
            // The key is written onto the element so later scans find it; Size is raised only
            // after the add, so the count matches m_Data.
            p.Key = key;
            m_Data.Add(p);
            ++Size;
            if (ArrayAdded != null) ArrayAdded(key, null);
        }
   
        public void AddKeyedParameter(string key, IEnumParameter<TEnum> p)
        {
            AddExactKeyedParameter(key + LxiNames.lxiKey, p);
        }


        public void AddExactKeyedParameter(string key)
        { //parameter for first element existed, was overriden (if instrument errror on this will happen
            if (ExactKeyedParameterExists(key))
            {
                Agilent.SA.SystemInternal.LxiErrors.ExactKeyExistsError(key);
                return;
            }
           
            // The new element takes this array's DefaultValue as its own default before it is
            // listed.
            IEnumParameter<TEnum> p = new EnumParameter<TEnum>(true,null);
            p.Key = key;
            ((IDataObject)p).DefaultValue = DefaultValue; 
            
         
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
        /// foreach works only because the loop breaks right after, before the enumerator moves on.
        /// </summary>
        public void Remove(string key)
        {
            //unforunately List couldn't take lamda expression (to do search) so we need to get the variable after find.
            foreach (IParameter<TEnum> eParam in m_Data)
            {
                if (eParam.Key == key + LxiNames.lxiKey)
                {//found it!
                    m_Data.Remove(eParam);
                    --Size;
                    if (ArrayRemoved != null) ArrayRemoved(key, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Posts IllegalParameterValue with the key in the text; when no IMessageService is
        /// registered, nothing is reported.
        /// </summary>
        private void InvalidKeyError(string key)
        {
            var ms = InstrumentServiceProvider.GetService<IMessageService>();
            if (ms != null)
            {
                ms.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.IllegalParameterValue, "Key '" + key + "' does not exist.");
            }
        }

        /// <summary>
        /// Removes every occurrence of the suffix, so the message shows the key as the caller typed
        /// it.
        /// </summary>
        private void InvalidExactKeyError(string exactKey)
        {
            InvalidKeyError(exactKey.Replace(LxiNames.lxiKey, ""));
        }


        /// <summary>
        /// Writes the boxed Enum straight into the element's data element; a miss posts the error
        /// with the short key and changes nothing.
        /// </summary>
        public void SetKeyedValue(string key, Enum value)
        {
            foreach (IParameter<TEnum> eParam in m_Data) //need the reference, so foreach used this way
            {
                if (eParam.Key == key + LxiNames.lxiKey)
                {//found it!
                    eParam.DataElement.Value = value;
                    return;
                }
            }

            InvalidKeyError(key);
        }

        public IParameter GetExactKeyedIParameter(string key)
        {
            return GetExactKeyedParameter(key);
        }
        /// <summary>
        /// Returns the first element with this exact key; a miss posts an error and returns null,
        /// so callers must check the result.
        /// </summary>
        public IParameter<TEnum> GetExactKeyedParameter(string key)
        {
            foreach (IParameter<TEnum> eParam in m_Data)
            {
                if (eParam.Key == key)
                {
                    return eParam;
                }
            }
            InvalidExactKeyError(key);
            return null;
        }

        public IParameter GetKeyedIParameter(string key)
        {
            return GetKeyedParameter(key);
        }
        public IParameter<TEnum> GetKeyedParameter(string key)
        {
            return GetExactKeyedParameter(key + LxiNames.lxiKey);
        }
        /// <summary>
        /// A miss posts the error and returns LxiInvalid.Invalid instead of null.
        /// </summary>
        public Enum GetKeyedValue(string key)
        {
            foreach (IParameter<TEnum> eParam in m_Data)
            {
                if (eParam.Key == key + LxiNames.lxiKey)
                {//found it!
                    return (Enum)eParam.DataElement.Value;
                }
            }
            InvalidKeyError(key);
            return LxiInvalid.Invalid;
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
        private delegate Enum GetKeyedValueDelegate(string key);
        private delegate void SetKeyedValueDelegate(string key, Enum value);
        
        /// <summary>
        /// The query takes one string key and answers one enum value: QueryUIAction passes
        /// keyParam's data element to GetKeyedValue and writes the result into valueParam, which
        /// starts at DefaultValue boxed through object to Enum.
        /// </summary>
        protected override ScpiQuery OnCreateScpiQuery(ScpiParameterArray parameterArray, CdfExtensions.SANumericSuffixDataElement numericSuffixDataElement)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter keyParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            Keysight.Ccl.Api.UI.Scpi.EnumParameter valueParam = new Keysight.Ccl.Api.UI.Scpi.EnumParameter(new Keysight.Ccl.Api.UI.EnumDataElement((Enum)(object)DefaultValue));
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
        protected override CdfExtensions.SAScpiCommand  OnCreateScpiCommand(ScpiParameterArray parameterArray, CdfExtensions.SANumericSuffixDataElement numericSuffixDataElement)
        {
            Keysight.Ccl.Api.UI.Scpi.StringParameter keyParam = new Keysight.Ccl.Api.UI.Scpi.StringParameter(new Keysight.Ccl.Api.UI.StringDataElement(""));
            Keysight.Ccl.Api.UI.Scpi.EnumParameter valueParam = new Keysight.Ccl.Api.UI.Scpi.EnumParameter(new Keysight.Ccl.Api.UI.EnumDataElement((Enum)(object)DefaultValue));
            return new CdfExtensions.SAScpiCommand(new ImmediateAction(), new ScpiParameter[] { keyParam, valueParam },
                                  new UIAdapters.CommandUIAction((SetKeyedValueDelegate)SetKeyedValue,
                                                                        null,
                                                                        new IScpiSetting[] { keyParam.DataElement, valueParam.DataElement })
                                  
                );
        }
    }
}
