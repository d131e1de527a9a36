/*
 * Scans an object's instance fields by reflection and registers the data objects it finds into a
 * data dictionary. Collect takes both locks, walks the fields and sorts each value into one of
 * these cases: a single IDataObject, an array of them, an IParameterArray, an array of those, or,
 * when searchChild is set, a nested IDataContainer whose whole dictionary is added under its name.
 * AddToDictionary skips empty keys and keeps the first object stored under a key. When BuildApi is
 * set, ExtractApiMetadata stores a metadata Hashtable per API key under "PropertyApi". If no API
 * key can be found, it instead queues the object's dictionary key in the "PropertyApiPending" set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

using Agilent.SA.InstInterfaces;
using Agilent.SA.Instrument;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;

using Keysight.SA.AppCommon;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Utility to help collect all data in inst, construct data dictionary
    /// </summary>
    public class DataCollector
    {
        /// <summary>
        /// This global variable should only assigned at program start. It decide if we perform the processing
        /// to extract and register the parameter metadata into the relevant DataDictionary object.
        /// </summary>
        [DefaultValue(false)]
        public static bool BuildApi { get; set; }

        /// <summary>
        /// Collects the specified target.
        /// </summary>
        /// <param name="tgt">Target, a class has lots of data object as public member.</param>
        /// <param name="idc">DataDictionary to save data objects.</param>
        /// <param name="searchChild">if set to <c>true</c> [search child].</param>
        public static void Collect(object tgt, IDataContainer idc, bool searchChild, ScpiExtender extender)
        {
            // Delegates to the dictionary overload, using the container's own DataDictionary as
            // the destination.
            Collect(tgt, idc.DataDictionary, searchChild, extender);
        }

        public static void Collect(object tgt, IDataDictionary dic, bool searchChild, ScpiExtender extender)
        {
            // The shared DataObject lock is taken before the dictionary's lock, so the whole field
            // scan and every add runs while both are held.
            lock (DataObject.SyncRoot)
            {
                lock (dic.SyncRoot)
                {
                    // Set on every call, before any field is read.
                    dic.SearchUpper = true;
                    // Public and non-public instance fields are scanned; static fields are not,
                    // and GetFields does not return private fields declared in base classes.
                    FieldInfo[] fields = tgt.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    foreach (FieldInfo field in fields)
                    {
                        // Fields holding null are skipped entirely.
                        object obj = field.GetValue(tgt);
                        if (obj != null)
                        {
                            // The order of the type checks matters: a value that is an IDataObject
                            // takes this branch even if it also implements another interface
                            // tested below.
                            IDataObject dataObj = obj as IDataObject;
                            if (dataObj != null)
                            {
                                AddToDictionary(dic, dataObj);
                                if (BuildApi)
                                {
                                    ExtractApiMetadata(field, dataObj.Key, obj, dic, extender);
                                }
                            }
                            else
                            {
                                // Each element is registered separately under its own Key.
                                if (obj is IDataObject[])
                                {
                                    foreach (IDataObject dp in (obj as IDataObject[]))
                                    {
                                        AddToDictionary(dic, dp);
                                        if (BuildApi)
                                        {
                                            // The array's FieldInfo is passed for every element,
                                            // so all elements share the attributes attached to
                                            // that one field.
                                            ExtractApiMetadata(field, dp.Key, dp, dic, extender);
                                        }
                                    }
                                }
                                else
                                {
                                    if (obj is IParameterArray)
                                    {
                                        AddToDictionary(dic, obj as IParameterArray);
                                        if (BuildApi)
                                        {
                                            ExtractApiMetadata(field, ((IParameterArray)obj).Key, obj, dic, extender);
                                        }
                                    }
                                    else
                                    {
                                        if (obj is IParameterArray[])
                                        {
                                            foreach (IParameterArray dp in (obj as IParameterArray[]))
                                            {
                                                AddToDictionary(dic, dp);
                                                if (BuildApi)
                                                {
                                                    ExtractApiMetadata(field, dp.Key, dp, dic, extender);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Values of any other type are ignored unless
                                            // searchChild is true. Even then, the child's own
                                            // fields are not scanned here.
                                            if (searchChild)
                                            {
                                                if (obj is IDataContainer)
                                                {
                                                    // Adds the child's dictionary directly, so the
                                                    // empty-key and Contains checks in AddToDictionary
                                                    // do not apply to it.
                                                    dic.Add(((IDataContainer)obj).DataDictionary.Name, ((IDataContainer)obj).DataDictionary);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void AddToDictionary(IDataDictionary dictionary, IDataObject obj)
        {
            AddToDictionary(dictionary, obj, obj.Key);
        }

        private static void AddToDictionary(IDataDictionary dictionary, IParameterArray array)
        {
            AddToDictionary(dictionary, array, array.Key);
        }

        /// <summary>
        /// A null or empty key registers nothing. For duplicate keys the first object stays and
        /// later ones are dropped silently.
        /// </summary>
        private static void AddToDictionary(IDataDictionary dictionary, object obj, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            if (!dictionary.Contains(key))
            {
                dictionary.Add(key, obj);
            }
        }

        /// <summary>
        /// Records API metadata for one collected object, keyed by its API key, or leaves it
        /// pending when no key can be worked out.
        /// </summary>
        private static void ExtractApiMetadata(FieldInfo field, string dicKey, object obj, IDataDictionary dic, ScpiExtender extender)
        {
            // Both entries are created before the ShellParameter check, so every dictionary
            // processed while BuildApi is set ends up with them.
            if (!dic.Contains("PropertyApi"))
            {
                dic.Add("PropertyApi", new Hashtable());
            }
            if (!dic.Contains("PropertyApiPending"))
            {
                dic.Add("PropertyApiPending", new SortedSet<string>());
            }

            ShellParameter sp = obj as ShellParameter;
            if (sp != null)
            {
                // Don't want to register ShellParameter
                return;
            }
            // Passing false means only attributes declared on this field are read, not inherited
            // ones.
            PropertyApiAttribute[] ds = (PropertyApiAttribute[])field.GetCustomAttributes(typeof(PropertyApiAttribute), false);
            bool isApi = ds != null && ds.Length > 0;
            // If no PropertyApiAttribute, check if "CustomVisible" is set to true. If so, extract metada/ApiKey...
            bool isCustomerVisible = false;
            if (obj is IParameter)
            {
                isCustomerVisible = ((obj as IParameter)).CustomerVisible;
            }
            else if (obj is IParameterArray)
            {
                isCustomerVisible = ((obj as IParameterArray)).CustomerVisible;
            }

            // An object qualifies through the attribute, through CustomerVisible, or through both.
            // Otherwise it is recorded nowhere, not even as pending.
            if (!(isApi || isCustomerVisible))
            {
                // Not marked API property. Nothing to do.
                return;
            }
            string key = null;
            PropertyApiAttribute att = null;
            if (ds != null)
            {
                // With exactly one attribute, a non-blank ApiKey is trimmed: " Freq " becomes
                // "Freq". A blank ApiKey leaves key null, but att is still kept for its GroupName.
                if (ds.Length == 1)
                {
                    att = ds[0];
                    if (!string.IsNullOrWhiteSpace(att.ApiKey))
                    {
                        key = att.ApiKey.Trim();
                    }
                }
                else if (ds.Length > 1)
                {
                    // With more than one attribute, nothing is recorded for this object, neither
                    // metadata nor a pending entry.
                    AssertUtil.DebugAssert("DataCollector.ExtractApiMetadata", false, string.Format("Don't attach more than one PropertyApiAttribute to DataObject {0}. It currently has {1} of them.", dicKey, ds.Length), "", null);
                    return;
                }
            }
            // The SCPI-derived key is used as a fallback only when an extender is supplied.
            // Without one, an object lacking an attribute key goes straight to the pending set.
            if (string.IsNullOrWhiteSpace(key) && (extender != null))
            {
                // Attribute ApiKey not found. Attempt to get it from DataObject metadata, ...
                string apiKey = null;
                if (obj is IParameter)
                {
                    apiKey = DataObjectUtil.GetScpiKey((obj as IParameter), extender);
                }
                else if (obj is IParameterArray)
                {
                    apiKey = DataObjectUtil.GetScpiKey((obj as IParameterArray), extender);
                }
                if (!string.IsNullOrWhiteSpace(apiKey))
                {
                    // Optional-part brackets are stripped: "[SENSe:]FREQuency" becomes
                    // "SENSe:FREQuency".
                    key = apiKey.Replace("[", string.Empty).Replace("]", string.Empty);
                }
            }
            if (!string.IsNullOrWhiteSpace(key))
            {
                // For this DataObject we've found its ApiKey (deduction or attribute).
                Hashtable metadata = new Hashtable();
                metadata.Add("ApiKey", key);
                // GroupName is stored as an empty string when the key came from the SCPI fallback
                // without an attribute.
                string groupName = string.Empty;
                if (att != null)
                {
                    groupName = att.GroupName;
                }
                metadata.Add("GroupName", groupName);
                List<Type> underlyingTypes = DataObjectUtil.GetUnderlyingTypes(obj);
                metadata.Add("UnderlyingTypes", underlyingTypes);
                metadata.Add("DicKey", dicKey);
                // Enum parameters need a non-empty choice list with no null entries. If either
                // check fails, a warning is traced and the object is neither stored nor queued as
                // pending.
                if (obj is IEnumParameter || obj is IEnumParameterArray)
                {
                    List<string> scpiChoices = DataObjectUtil.GetPossibleEnumChoices(obj);
                    if (scpiChoices == null || scpiChoices.Count == 0)
                    {
                        Trace.WriteLineIf(m_debug.TraceWarning, string.Format("WARNING: ExtractApiMetadata: Enum (ApiKey={0}) does not contain SCPI choices info. Skipped.", key));
                        return;
                    }
                    for (int index = 0; index < scpiChoices.Count; index++)
                    {
                        if (scpiChoices[index] == null)
                        {
                            Trace.WriteLineIf(m_debug.TraceWarning, string.Format("WARNING: ExtractApiMetadata: Enum (ApiKey={0}) SCPI choices contains null. Skipped.", key));
                            return;
                        }
                    }
                    metadata.Add("PossibleChoices", scpiChoices);
                }
                Hashtable propertyApi = dic.SafeGet<Hashtable>("PropertyApi");
                // On a duplicate API key, the first object's metadata stays and this one is
                // dropped after the debug assert.
                if (propertyApi.ContainsKey(key))
                {
                    AssertUtil.DebugAssert("DataCollector.ExtractApiMetadata", false, string.Format("DataDictionary({0}) already contains parameter metadata for Api key {1}. Duplicated Api key?", dic.Name, key), "", null);
                    return;
                }
                propertyApi.Add(key, metadata);
            }
            else
            {
                // Don't have ApiKey now. Let's register this dataobject in DD until we get more info.
                SortedSet<string> pending = dic.SafeGet<SortedSet<string>>("PropertyApiPending");
                // The pending set is keyed by dictionary key, kept sorted, and collapses repeats
                // of the same key.
                pending.Add(dicKey);
            }
        }

        /// <summary>
        /// Warnings in ExtractApiMetadata are written only when this switch's level enables
        /// TraceWarning.
        /// </summary>
        protected static System.Diagnostics.TraceSwitch m_debug = new DiagTraceSwitch("DataDictionary", "DataDictionary trace switch");
    }
}
