/*
 * Keeps a named, string-keyed table of settings (parameters, parameter arrays and nested
 * dictionaries) that can fall back to a parent table for lookups. It also turns the whole tree
 * into nested Hashtables for save and back again for recall. On save, the entries whose
 * save/recall bits match a flag are collected. Scalar enums become ints, and float and double
 * lists become jagged arrays. Child dictionaries, found directly or through an IDataContainer,
 * nest as sub-tables under their Name. On recall, SetDataValue converts each stored value back to
 * the live parameter's type. Preset resets matching entries. Each of save, recall and preset
 * raises its before/after events over the tree, parent before children. Most work takes the global
 * DataObject.SyncRoot lock first and then this dictionary's SyncRoot.
 */
namespace Keysight.SA.Data
{
    using Agilent.Common.MemoryManager;
    using Agilent.SA.InstInterfaces;
    using Agilent.SA.Instrument.Shared.Utils;
    using Agilent.SA.Serialize;
    using Agilent.SA.Types;
    using Agilent.SA.Utils;
    using Keysight.NativeMemory.Arrays;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// A settings tree node keyed by string. Own entries live in the DictionaryBase InnerHashtable.
    /// Parent, SearchUpper and KeyConversionTable control lookup and recall, and NonClippingList
    /// names the entries whose limits are widened during recall.
    /// </summary>
    public class DataDictionary : DictionaryBase, IDataDictionary, IDictionary, ICollection, IEnumerable, ISaveRecallable
    {
        /// <summary>
        /// Read only by SafeGet&lt;TOut&gt;. While true, a missing or null entry there raises a
        /// debug assert and then throws KeyNotFoundException instead of returning null.
        /// </summary>
        private static bool ThrowNullCheckFailExceptions = true;
        /// <summary>
        /// Static lock used only by the static GetDataCollection(target, flag). Calls on that path
        /// therefore run one at a time across all instances, held inside DataObject.SyncRoot and
        /// outside the target's SyncRoot.
        /// </summary>
        private static readonly object SyncLock = new object();

        /// <summary>
        /// Created lazily by NonClippingList. It stays null until first read, so the recall code
        /// checks for null before testing membership.
        /// </summary>
        private List<string> _nonClippingList;

        /// <summary>
        /// SearchUpper starts true, so a new dictionary's indexer, Contains and SafeGet fall back
        /// to Parent once a parent is assigned.
        /// </summary>
        public DataDictionary(string name)
        {
            this.SearchUpper = true;
            this.Name = name;
        }

        /// <summary>
        /// Adds a local entry under this dictionary's lock. The duplicate check looks only at the
        /// local table, so a name that exists only in an ancestor can still be added here, and it
        /// then shadows the ancestor's entry for later lookups.
        /// </summary>
        public void Add(string name, object val)
        {
            lock (this.SyncRoot)
            {
                if (base.InnerHashtable.Contains(name))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "A object named \"{0}\" already exists.", new object[] { name }), "name");
                }
                base.InnerHashtable.Add(name, val);
            }
        }

        /// <summary>
        /// Uses the instance's SearchUpper setting to decide whether the parent chain is consulted
        /// after the local table.
        /// </summary>
        public bool Contains(string name) => 
            this.Contains(name, this.SearchUpper);

        /// <summary>
        /// Checks the local table first. It then asks the parent, passing true, so for
        /// DataDictionary ancestors the walk continues upward past their own SearchUpper setting. A
        /// false argument limits the search to this level only.
        /// </summary>
        public bool Contains(string name, bool searchUpperForThisSearch)
        {
            if (base.InnerHashtable.ContainsKey(name))
            {
                return true;
            }
            if ((this.Parent != null) && (searchUpperForThisSearch && this.Parent.Contains(name, true)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the local entries under this dictionary's lock. Hashtable.CopyTo writes
        /// DictionaryEntry items, so each slot of objects receives a key/value pair rather than a
        /// bare value.
        /// </summary>
        public void CopyTo(object[] objects, int arrayIndex)
        {
            lock (this.SyncRoot)
            {
                base.InnerHashtable.CopyTo(objects, arrayIndex);
            }
        }

        /// <summary>
        /// Pushes this dictionary's current values into target. It first snapshots this tree with
        /// GetDataCollectionWithNoConversion, keeping raw values and enum types. It then walks
        /// target's own entries and assigns each one whose key is found in the snapshot. No
        /// Recalling or Recalled events are raised and no lock is taken on target.
        /// </summary>
        public void CopyTo(DataDictionary target)
        {
            // Copies the keys into an ArrayList so the loop is not disturbed if a setter changes
            // target's table while iterating.
            ArrayList list = new ArrayList(target.InnerHashtable.Keys);
            Hashtable table = GetDataCollectionWithNoConversion(this);
            foreach (object key in list)
            {
                object item = target.InnerHashtable[key];
                // The non-clipping decision comes from target's list, because target is the
                // dictionary that receives the values.
                bool nonClipping = (target._nonClippingList != null) && target._nonClippingList.Contains(key as string);
                IParameter parameter = item as IParameter;
                if (parameter == null)
                {
                    IParameterArray array = item as IParameterArray;
                    if (array != null)
                    {
                        // A parameter array with no matching snapshot entry is left as it is.
                        if (!table.ContainsKey(((ISetting) array).Key))
                        {
                            continue;
                        }
                        object[] objArray;
                        try
                        {
                            // A snapshot entry for an array must be an object[]. Any other stored
                            // type fails the cast, is reported through the debug assert and is
                            // skipped.
                            objArray = (object[]) table[((ISetting) array).Key];
                        }
                        catch (InvalidCastException exception)
                        {
                            AssertUtil.DebugAssert("DataDictionary.SetDataCollection()", false, string.Format("{0} key={1}, array.Key={2}, table[array.Key].GetType().ToString()={3}", new object[] { exception.Message, key, ((ISetting) array).Key, table[((ISetting) array).Key].GetType() }), exception.StackTrace, null);
                            continue;
                        }
                        // Only the overlap is assigned. For example, 5 stored values into an array
                        // of Size 3 set elements 0 to 2, and 2 stored values into Size 3 leave
                        // element 2 unchanged.
                        for (int i = 0; i < Math.Min(objArray.Length, array.Size); i++)
                        {
                            SetDataValue(array.Value[i] as IDataObject, objArray[i], nonClipping);
                        }
                        continue;
                    }

                    // A nested dictionary is held either directly or through an IDataContainer.
                    // Both forms are matched against the snapshot by the child's Name, not by the
                    // key it is stored under.
                    DataDictionary child = item as DataDictionary;
                    if (child == null)
                    {
                        IDataContainer container = item as IDataContainer;
                        if (container != null)
                        {
                            child = container.DataDictionary as DataDictionary;
                        }
                    }
                    if (child != null && table.Contains(child.Name))
                    {
                        // Child trees are restored through the recall routine with its default
                        // checkClipping of true. Their own NonClippingList therefore applies.
                        DoSetDataCollection(child, table[child.Name] as Hashtable);
                    }
                    continue;
                }
                else
                {
                    // Plain parameters are matched by their ISetting.Key, which can differ from
                    // the dictionary key they are stored under.
                    if (table.ContainsKey(((ISetting) parameter).Key))
                    {
                        SetDataValue(parameter, table[((ISetting) parameter).Key], nonClipping);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds the save table for one dictionary and recurses into children without raising
        /// events. Data objects and non-empty parameter arrays are included only when their
        /// SaveRecallType shares a bit with flag. For example, type 3 with flag 2 gives 3 &amp; 2 =
        /// 2 and is kept, while flag 4 gives 0 and is dropped. Child dictionaries are always
        /// descended into and stored under their Name, even when none of their entries match.
        /// </summary>
        public static Hashtable DoGetDataCollection(DataDictionary target, int flag)
        {
            Hashtable hashtable = new Hashtable();
            lock (DataObject.SyncRoot)
            {
                lock (target.SyncRoot)
                {
                    // Iterates over a snapshot of the keys, so a getter that changes the table
                    // cannot break the enumeration.
                    foreach (object key in new ArrayList(target.InnerHashtable.Keys))
                    {
                        object item = target.InnerHashtable[key];
                        IDataObject dataObject = item as IDataObject;
                        if (dataObject != null)
                        {
                            if ((((int) GetSaveRecallFlag(dataObject)) & ((int) flag)) != 0)
                            {
                                // Values are stored under the setting's own Key, converted by
                                // GetDataValue (enum to int, float and double lists to jagged
                                // arrays).
                                hashtable[((ISetting) dataObject).Key] = GetDataValue(dataObject);
                            }
                            continue;
                        }
                        IParameterArray array = item as IParameterArray;
                        // Arrays with Size 0 are skipped entirely and get no entry in the result.
                        if ((array != null) && (array.Size > 0))
                        {
                            if ((((int) GetSaveRecallFlag(array)) & ((int) flag)) != 0)
                            {
                                object[] objArray = new object[array.Size];
                                for (int i = 0; i < objArray.Length; i++)
                                {
                                    try
                                    {
                                        object element = array.Value[i];
                                        objArray[i] = GetDataValue(element as IDataObject);
                                    }
                                    catch (ArgumentOutOfRangeException)
                                    {
                                        // If the array holds fewer elements than Size reports, the
                                        // out-of-range index ends the copy. The remaining slots of
                                        // objArray stay null.
                                        break;
                                    }
                                }
                                hashtable[((ISetting) array).Key] = objArray;
                            }
                            continue;
                        }

                        DataDictionary child = item as DataDictionary;
                        if (child == null)
                        {
                            IDataContainer container = item as IDataContainer;
                            if (container != null)
                            {
                                child = container.DataDictionary as DataDictionary;
                            }
                        }
                        if (child != null)
                        {
                            hashtable[child.Name] = DoGetDataCollection(child, flag);
                        }
                    }
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Collects only the listed keys, with no starting table.
        /// </summary>
        public static Hashtable GetDataCollection(DataDictionary target, ICollection keys) => 
            GetDataCollection(target, keys, null);

        /// <summary>
        /// Entry point for saving a whole tree. Saving events fire on this dictionary and every
        /// descendant before the values are read, and Saved events fire after. Handlers on Saving
        /// can therefore update values that are then captured. The int is cast to SaveRecallType
        /// for the events and used as a bit mask for filtering.
        /// </summary>
        public virtual Hashtable GetDataCollection(int type)
        {
            InvokeSavingEvents(this, (Agilent.SA.Serialize.SaveRecallType) type);
            Hashtable hashtable = DoGetDataCollection(this, type);
            InvokeSavedEvents(this, (Agilent.SA.Serialize.SaveRecallType) type);
            return hashtable;
        }

        /// <summary>
        /// Collects the values for an explicit list of keys. It starts from a copy of source so the
        /// caller's table is never modified. Keys are resolved through Contains and the indexer, so
        /// they may be satisfied by an ancestor when SearchUpper is set. Keys that are missing, and
        /// entries that are neither data objects nor non-empty arrays (nested dictionaries
        /// included), are skipped. No save/recall flag filtering is applied.
        /// </summary>
        public static Hashtable GetDataCollection(DataDictionary target, ICollection keys, Hashtable source)
        {
            Hashtable hashtable = null;
            if (source == null)
            {
                hashtable = new Hashtable();
            }
            else
            {
                hashtable = new Hashtable(source);
            }
            try
            {
                lock (DataObject.SyncRoot)
                {
                    // The keys collection's own SyncRoot is held so it cannot change while being
                    // enumerated.
                    lock (keys.SyncRoot)
                    {
                        // The foreach casts each element to string, so a non-string key throws.
                        // That exception is caught below and logged.
                        foreach (string key in keys)
                        {
                            if (!target.Contains(key))
                            {
                                continue;
                            }
                            IDataObject dataObject = target[key] as IDataObject;
                            if (dataObject != null)
                            {
                                hashtable[key] = GetDataValue(dataObject);
                                continue;
                            }
                            IParameterArray array = target[key] as IParameterArray;
                            if ((array != null) && (array.Size > 0))
                            {
                                object[] objArray = new object[array.Size];
                                for (int i = 0; i < objArray.Length; i++)
                                {
                                    object element = array.Value[i];
                                    objArray[i] = GetDataValue(element as IDataObject);
                                }
                                hashtable[key] = objArray;
                            }
                        }
                    }
                }
                // Any exception during collection is logged and the table built so far is
                // returned, so a caller may receive a partial result.
                return hashtable;
            }
            catch (Exception exception)
            {
                Agilent.SA.SystemInternal.MessageLogger.Instance.PublishException("DataDictionary::GetDataCollection", exception);
                return hashtable;
            }
        }

        /// <summary>
        /// Same bit-mask filtering as DoGetDataCollection. Nested entries, however, are handled
        /// through ISaveRecallable, and each child's own GetDataCollection(flag) builds its
        /// sub-table. For a DataDictionary child that is the virtual method above, which raises
        /// that child's Saving and Saved events. An IDataContainer that is not itself
        /// ISaveRecallable is skipped here. Exceptions are logged and the partial table is
        /// returned.
        /// </summary>
        public static Hashtable GetDataCollection(DataDictionary target, int flag)
        {
            Hashtable hashtable = new Hashtable();
            lock (DataObject.SyncRoot)
            {
                lock (SyncLock)
                {
                    try
                    {
                        lock (target.SyncRoot)
                        {
                            // Snapshot of keys so the enumeration survives changes made by value
                            // getters.
                            foreach (object key in new ArrayList(target.InnerHashtable.Keys))
                            {
                                object item = target.InnerHashtable[key];
                                IDataObject dataObject = item as IDataObject;
                                if (dataObject != null)
                                {
                                    if ((((int) GetSaveRecallFlag(dataObject)) & ((int) flag)) != 0)
                                    {
                                        hashtable[((ISetting) dataObject).Key] = GetDataValue(dataObject);
                                    }
                                    continue;
                                }
                                IParameterArray array = item as IParameterArray;
                                if ((array != null) && (array.Size > 0))
                                {
                                    if ((((int) GetSaveRecallFlag(array)) & ((int) flag)) != 0)
                                    {
                                        object[] objArray = new object[array.Size];
                                        for (int i = 0; i < objArray.Length; i++)
                                        {
                                            try
                                            {
                                                object element = array.Value[i];
                                                objArray[i] = GetDataValue(element as IDataObject);
                                            }
                                            catch (ArgumentOutOfRangeException)
                                            {
                                                // An index past the real element count stops the
                                                // copy and leaves the trailing slots null.
                                                break;
                                            }
                                        }
                                        hashtable[((ISetting) array).Key] = objArray;
                                    }
                                    continue;
                                }

                                if(item is ISaveRecallable)
                                {
                                    ISaveRecallable child = (ISaveRecallable)item;
                                    // The child's sub-table is stored under child.Name, matching
                                    // how recall later looks children up.
                                    hashtable[child.Name] = child.GetDataCollection(flag);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Agilent.SA.SystemInternal.MessageLogger.Instance.PublishException("DataDictionary::GetDataCollection", exception);
                    }
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Captures the whole tree with no flag filtering and no type conversion. Enums stay enums
        /// and list values are raw arrays. CopyTo uses it to build the source for its copy.
        /// </summary>
        public static Hashtable GetDataCollectionWithNoConversion(DataDictionary target)
        {
            Hashtable hashtable = new Hashtable();
            lock (DataObject.SyncRoot)
            {
                lock (target.SyncRoot)
                {
                    foreach (object key in new ArrayList(target.InnerHashtable.Keys))
                    {
                        object item = target.InnerHashtable[key];
                        IDataObject dataObject = item as IDataObject;
                        if (dataObject != null)
                        {
                            hashtable[((ISetting) dataObject).Key] = GetDataValueWithNoConversion(dataObject);
                            continue;
                        }
                        IParameterArray array = item as IParameterArray;
                        // Unlike the converting versions, zero-size arrays are kept here and
                        // stored as empty object arrays.
                        if (array != null)
                        {
                            object[] objArray = new object[array.Size];
                            for (int i = 0; i < objArray.Length; i++)
                            {
                                try
                                {
                                    // Each element is cast directly to IDataObject. Only
                                    // ArgumentOutOfRangeException is caught, and it ends the loop
                                    // with later slots left null.
                                    objArray[i] = GetDataValueWithNoConversion((IDataObject) array.Value[i]);
                                }
                                catch (ArgumentOutOfRangeException)
                                {
                                    break;
                                }
                            }
                            hashtable[((ISetting) array).Key] = objArray;
                            continue;
                        }

                        DataDictionary child = item as DataDictionary;
                        if (child == null)
                        {
                            IDataContainer container = item as IDataContainer;
                            if (container != null)
                            {
                                child = container.DataDictionary as DataDictionary;
                            }
                        }
                        if (child != null)
                        {
                            // Recurses into every child dictionary, including those reached
                            // through an IDataContainer.
                            hashtable[child.Name] = GetDataCollectionWithNoConversion(child);
                        }
                    }
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Keyed version of the no-conversion snapshot. It copies source first, resolves keys with
        /// parent fallback as the indexer allows, skips nested dictionaries and empty arrays, and
        /// logs any exception while returning what was collected.
        /// </summary>
        public static Hashtable GetDataCollectionWithNoConversion(DataDictionary target, ICollection keys, Hashtable source)
        {
            Hashtable hashtable = null;
            if (source == null)
            {
                hashtable = new Hashtable();
            }
            else
            {
                hashtable = new Hashtable(source);
            }
            try
            {
                lock (DataObject.SyncRoot)
                {
                    lock (keys.SyncRoot)
                    {
                        foreach (string key in keys)
                        {
                            if (!target.Contains(key))
                            {
                                continue;
                            }
                            IDataObject dataObject = target[key] as IDataObject;
                            if (dataObject != null)
                            {
                                hashtable[key] = GetDataValueWithNoConversion(dataObject);
                                continue;
                            }
                            IParameterArray array = target[key] as IParameterArray;
                            if ((array != null) && (array.Size > 0))
                            {
                                object[] objArray = new object[array.Size];
                                for (int i = 0; i < objArray.Length; i++)
                                {
                                    object element = array.Value[i];
                                    objArray[i] = GetDataValueWithNoConversion(element as IDataObject);
                                }
                                hashtable[key] = objArray;
                            }
                        }
                    }
                }
                return hashtable;
            }
            catch (Exception exception)
            {
                Agilent.SA.SystemInternal.MessageLogger.Instance.PublishException("DataDictionary::GetDataCollectionWithNoConversion", exception);
                return hashtable;
            }
        }

        /// <summary>
        /// Converts a live value into its saved form. Float and double SAListValue contents become
        /// jagged arrays via ToJaggedArray. Other list values become a plain array, except that
        /// enum element types are turned into int[]. Set parameters supply their own GetDataValues.
        /// A scalar enum becomes its int, so an enum holding member value 2 is saved as 2, and any
        /// other scalar is returned unchanged.
        /// </summary>
        private static object GetDataValue(IDataObject obj)
        {
            IListParameter parameter = obj as IListParameter;
            if (parameter != null)
            {
                Keysight.Ccl.Api.UI.ListValue val = parameter.Value;
                SAListValue<float> floatValue = val as SAListValue<float>;
                if (floatValue != null)
                {
                    return floatValue.ToJaggedArray();
                }
                SAListValue<double> doubleValue = val as SAListValue<double>;
                if (doubleValue != null)
                {
                    return doubleValue.ToJaggedArray();
                }
                // Generic list path, reached after the float and double checks fail.
                Array src = val.ToArray();
                if (val.ElementType.IsEnum)
                {
                    int[] array = new int[src.Length];
                    for (int i = 0; i < src.Length; i++)
                    {
                        // Convert.ToInt32 on a boxed enum yields its underlying numeric value, one
                        // element at a time.
                        array[i] = Convert.ToInt32(src.GetValue(i));
                    }
                    return array;
                }
                return src;
            }

            if(obj is ISetParameter)
            {
                return ((ISetParameter)obj).GetDataValues();
            }

            // obj.Value is dereferenced, so a scalar whose Value is null throws here.
            Type type = obj.Value.GetType();
            if (type.IsEnum)
            {
                return Convert.ToInt32(obj.Value);
            }
            return obj.Value;
        }

        /// <summary>
        /// Raw counterpart of GetDataValue. Lists become plain arrays with their original element
        /// type, and scalar enums are returned as enums.
        /// </summary>
        private static object GetDataValueWithNoConversion(IDataObject obj)
        {
            IListParameter parameter = obj as IListParameter;
            if (parameter != null)
            {
                return parameter.Value.ToArray();
            }
            if(obj is ISetParameter)
            {
                return ((ISetParameter)obj).GetDataValues();
            }
            return obj.Value;
        }

        /// <summary>
        /// A null array yields 0, and 0 &amp; any flag is 0, so a missing setting is never
        /// selected.
        /// </summary>
        private static int GetSaveRecallFlag(IParameterArray parameters)
        {
            if (parameters != null)
            {
                return ((ISetting) parameters).SaveRecallType;
            }
            return 0;
        }

        /// <summary>
        /// Same rule for single data objects: null gives 0 and is never included by a flag test.
        /// </summary>
        private static int GetSaveRecallFlag(IDataObject data)
        {
            if (data == null)
            {
                return 0;
            }
            return ((ISetting) data).SaveRecallType;
        }

        /// <summary>
        /// Raises Recalled on target and then on each child, parent first. A child is visited only
        /// when the table holds a sub-table under the key the child is stored with. If that value
        /// is not a Hashtable, the child receives null.
        /// </summary>
        private static void InvokeRecalledEvents(DataDictionary target, Hashtable table)
        {
            if (target.Recalled != null)
            {
                target.Recalled(target, new SaveRecallValuesTableArgs(table));
            }
            foreach (object key in new ArrayList(target.InnerHashtable.Keys))
            {
                object item = target.InnerHashtable[key];
                DataDictionary child = item as DataDictionary;
                if (child == null)
                {
                    IDataContainer container = item as IDataContainer;
                    if (container != null)
                    {
                        child = container.DataDictionary as DataDictionary;
                    }
                }
                if ((child != null) && table.Contains(key))
                {
                    InvokeRecalledEvents(child, table[key] as Hashtable);
                }
            }
        }

        /// <summary>
        /// Mirror of InvokeRecalledEvents for the Recalling event. It uses the same pre-order walk
        /// and only follows children that have an entry in the table.
        /// </summary>
        private static void InvokeRecallingEvents(DataDictionary target, Hashtable table)
        {
            if (target.Recalling != null)
            {
                target.Recalling(target, new SaveRecallValuesTableArgs(table));
            }
            foreach (object key in new ArrayList(target.InnerHashtable.Keys))
            {
                object item = target.InnerHashtable[key];
                DataDictionary child = item as DataDictionary;
                if (child == null)
                {
                    IDataContainer container = item as IDataContainer;
                    if (container != null)
                    {
                        child = container.DataDictionary as DataDictionary;
                    }
                }
                if ((child != null) && table.Contains(key))
                {
                    InvokeRecallingEvents(child, table[key] as Hashtable);
                }
            }
        }

        /// <summary>
        /// Raises Saved on target and then on every child dictionary, direct or through an
        /// IDataContainer, whether or not it holds savable entries.
        /// </summary>
        private static void InvokeSavedEvents(DataDictionary target, Agilent.SA.Serialize.SaveRecallType type)
        {
            if (target.Saved != null)
            {
                target.Saved(target, new SaveRecallTypeArgs(type));
            }
            foreach (object key in new ArrayList(target.InnerHashtable.Keys))
            {
                if (key != null)
                {
                    object item = target.InnerHashtable[key];
                    DataDictionary child = item as DataDictionary;
                    if (child == null)
                    {
                        IDataContainer container = item as IDataContainer;
                        if (container != null)
                        {
                            child = container.DataDictionary as DataDictionary;
                        }
                    }
                    if (child != null)
                    {
                        InvokeSavedEvents(child, type);
                    }
                }
            }
        }

        /// <summary>
        /// Raises Saving top-down over the whole tree before any value is read, so handlers can
        /// adjust values that are about to be captured.
        /// </summary>
        private static void InvokeSavingEvents(DataDictionary target, Agilent.SA.Serialize.SaveRecallType type)
        {
            if (target.Saving != null)
            {
                target.Saving(target, new SaveRecallTypeArgs(type));
            }
            foreach (object key in new ArrayList(target.InnerHashtable.Keys))
            {
                object item = target.InnerHashtable[key];
                DataDictionary child = item as DataDictionary;
                if (child == null)
                {
                    IDataContainer container = item as IDataContainer;
                    if (container != null)
                    {
                        child = container.DataDictionary as DataDictionary;
                    }
                }
                if (child != null)
                {
                    InvokeSavingEvents(child, type);
                }
            }
        }

        /// <summary>
        /// Raises Presetted on this dictionary and then recurses into all children, so each level
        /// is notified after DoPreset has finished the whole tree.
        /// </summary>
        private void InvokePresettedEvent(Agilent.SA.Serialize.SaveRecallType type)
        {
            if (this.Presetted != null)
            {
                this.Presetted(this, new SaveRecallTypeArgs(type));
            }
            foreach (object key in new ArrayList(base.InnerHashtable.Keys))
            {
                object item = base.InnerHashtable[key];
                DataDictionary target = item as DataDictionary;
                if (target == null)
                {
                    IDataContainer container = item as IDataContainer;
                    if (container != null)
                    {
                        target = container.DataDictionary as DataDictionary;
                    }
                }
                if (target != null)
                {
                    target.InvokePresettedEvent(type);
                }
            }
        }

        /// <summary>
        /// Raises Presetting top-down across the tree before any entry is reset.
        /// </summary>
        private void InvokePresettingEvent(Agilent.SA.Serialize.SaveRecallType type)
        {
            if (this.Presetting != null)
            {
                this.Presetting(this, new SaveRecallTypeArgs(type));
            }
            foreach (object key in new ArrayList(base.InnerHashtable.Keys))
            {
                object item = base.InnerHashtable[key];
                DataDictionary target = item as DataDictionary;
                if (target == null)
                {
                    IDataContainer container = item as IDataContainer;
                    if (container != null)
                    {
                        target = container.DataDictionary as DataDictionary;
                    }
                }
                if (target != null)
                {
                    target.InvokePresettingEvent(type);
                }
            }
        }

        /// <summary>
        /// Turns a stored int back into a member of an enum type. It returns null when the number
        /// is not a defined member, or when Enum.ToObject rejects the type with ArgumentException.
        /// For an enum with members 0, 1 and 2, val 1 gives that member and val 5 gives null.
        /// Callers treat null as a value to leave unset.
        /// </summary>
        private static object ConvertToEnum(int val, Type type)
        {
            try
            {
                object enumValue = Enum.ToObject(type, val);
                if (Enum.IsDefined(type, enumValue))
                {
                    return enumValue;
                }
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes recalled array data into an SAListValue&lt;T&gt; parameter, reusing its existing
        /// storage when it can. First choice is the array segment, when the total length fits
        /// within its MaxLength. Second is the native array, when it is present and not disposed.
        /// Otherwise a new managed array is built and wrapped. In each case the parameter is
        /// reassigned a new SAListValue&lt;T&gt; around the storage that was filled.
        /// </summary>
        private static void ReplaceSAListValue<T>(Array src, IListParameter parentListParam)
        {
            // Total element count of src, used both for the capacity check and as the copy length
            // below.
            int totalLength = ArrayUtil.GetTotalLength(src);
            SAListValue<T> value = (SAListValue<T>)parentListParam.Value;
            ArraySegmentEx<T> dataContainerArraySegment = value.DataContainerArraySegment;
            NativeArray<T> dataContainerNativeArray = value.DataContainerNativeArray;
            if ((dataContainerArraySegment != null) && (totalLength <= dataContainerArraySegment.MaxLength))
            {
                if (src.GetType() == typeof(float[][]))
                {
                    ArrayUtil.Copy((float[][])src, dataContainerArraySegment);
                }
                else if (src.GetType() == typeof(double[][]))
                {
                    ArrayUtil.Copy((double[][])src, dataContainerArraySegment);
                }
                else if (src.GetType() == typeof(int[][]))
                {
                    ArrayUtil.Copy((int[][])src, dataContainerArraySegment);
                }
                else if (src.GetType() == typeof(byte[][]))
                {
                    ArrayUtil.Copy((byte[][])src, dataContainerArraySegment);
                }
                else if (((src.GetType() == typeof(float[])) || (src.GetType() == typeof(double[]))) || ((src.GetType() == typeof(int[])) || (src.GetType() == typeof(byte[]))))
                {
                    // Flat arrays of the four supported numeric types are copied straight into the
                    // segment starting at offset 0 for totalLength elements.
                    dataContainerArraySegment.CopyFrom(src, 0, 0, totalLength, true);
                }
                else
                {
                    // Any other source type only triggers the debug assert. The parameter is still
                    // reassigned below around the segment's current contents.
                    AssertUtil.DebugAssert("CopyToSAListValue", false, string.Format("src data type {0} is not supported", src.GetType()), "", null);
                }
                parentListParam.Value = new SAListValue<T>(dataContainerArraySegment);
            }
            else if ((dataContainerNativeArray != null) && !dataContainerNativeArray.IsDisposed)
            {
                // The native-array path handles float, double and int sources, both jagged and
                // flat. Byte and any other type reach the assert and then rewrap the existing
                // native array.
                if (src.GetType() == typeof(float[][]))
                {
                    ArrayUtil.Copy((float[][])src, dataContainerNativeArray);
                }
                else if (src.GetType() == typeof(double[][]))
                {
                    ArrayUtil.Copy((double[][])src, dataContainerNativeArray);
                }
                else if (src.GetType() == typeof(int[][]))
                {
                    ArrayUtil.Copy((int[][])src, dataContainerNativeArray);
                }
                else if (src.GetType() == typeof(float[]))
                {
                    ArrayUtil.Copy((float[])src, dataContainerNativeArray);
                }
                else if (src.GetType() == typeof(double[]))
                {
                    ArrayUtil.Copy((double[])src, dataContainerNativeArray);
                }
                else if (src.GetType() == typeof(int[]))
                {
                    ArrayUtil.Copy((int[])src, dataContainerNativeArray);
                }
                else
                {
                    AssertUtil.DebugAssert("CopyToSAListValue", false, string.Format("src data type {0} is not supported", src.GetType()), "", null);
                }
                parentListParam.Value = new SAListValue<T>(dataContainerNativeArray);
            }
            else if (src.GetType() == typeof(float[][]))
            {
                // Without reusable storage, a jagged source is flattened into a single T[] by
                // ToOneDimensionArray, converting from the source element type.
                T[] array = ((float[][])src).ToOneDimensionArray<float, T>();
                parentListParam.Value = new SAListValue<T>(array);
            }
            else if (src.GetType() == typeof(double[][]))
            {
                T[] array = ((double[][])src).ToOneDimensionArray<double, T>();
                parentListParam.Value = new SAListValue<T>(array);
            }
            else if (src.GetType() == typeof(int[][]))
            {
                T[] array = ((int[][])src).ToOneDimensionArray<int, T>();
                parentListParam.Value = new SAListValue<T>(array);
            }
            else if (src.GetType() == typeof(byte[][]))
            {
                T[] array = ((byte[][])src).ToOneDimensionArray<byte, T>();
                parentListParam.Value = new SAListValue<T>(array);
            }
            else
            {
                // A flat source already of type T[] is wrapped as it is.
                if (src.GetType() == typeof(T[]))
                {
                    parentListParam.Value = new SAListValue<T>((T[])src);
                }
                else
                {
                    // Otherwise each element is converted with Convert.ChangeType. For example,
                    // int[] {1, 2} into SAListValue<double> gives 1.0 and 2.0. The loop reads src
                    // by single index, so it suits one-dimensional sources.
                    T[] objArray = new T[totalLength];
                    for (int i = 0; i < totalLength; i++)
                    {
                        objArray.SetValue(Convert.ChangeType(src.GetValue(i), typeof(T)), i);
                    }
                    parentListParam.Value = new SAListValue<T>(objArray);
                }
            }
        }

        /// <summary>
        /// Fills an existing ColumnData&lt;DST&gt; in place from the recalled array. It dispatches
        /// on the exact runtime type of src to the matching ListValueUtil.Copy overload. Seven
        /// jagged and seven flat element types are handled (float, double, int, byte, bool, string,
        /// object), and any other type only raises the debug assert, leaving dst as it was.
        /// </summary>
        private static void ReplaceColumnDataValue<DST>(Array src, ColumnData<DST> dst)
        {
            if (src.GetType() == typeof(float[][]))
            {
                ListValueUtil.Copy((float[][])src, dst);
            }
            else if (src.GetType() == typeof(double[][]))
            {
                ListValueUtil.Copy((double[][])src, dst);
            }
            else if (src.GetType() == typeof(int[][]))
            {
                ListValueUtil.Copy((int[][])src, dst);
            }
            else if (src.GetType() == typeof(byte[][]))
            {
                ListValueUtil.Copy((byte[][])src, dst);
            }
            else if (src.GetType() == typeof(bool[][]))
            {
                ListValueUtil.Copy((bool[][])src, dst);
            }
            else if (src.GetType() == typeof(string[][]))
            {
                ListValueUtil.Copy((string[][])src, dst);
            }
            else if (src.GetType() == typeof(object[][]))
            {
                ListValueUtil.Copy((object[][])src, dst);
            }
            else if (src.GetType() == typeof(float[]))
            {
                ListValueUtil.Copy<float, DST>((float[]) src, dst);
            }
            else if (src.GetType() == typeof(double[]))
            {
                ListValueUtil.Copy<double, DST>((double[]) src, (ColumnData<DST>) dst);
            }
            else if (src.GetType() == typeof(int[]))
            {
                ListValueUtil.Copy<int, DST>((int[]) src, (ColumnData<DST>) dst);
            }
            else if (src.GetType() == typeof(byte[]))
            {
                ListValueUtil.Copy<byte, DST>((byte[]) src, (ColumnData<DST>) dst);
            }
            else if (src.GetType() == typeof(bool[]))
            {
                ListValueUtil.Copy<bool, DST>((bool[]) src, (ColumnData<DST>) dst);
            }
            else if (src.GetType() == typeof(string[]))
            {
                ListValueUtil.Copy<string, DST>((string[]) src, (ColumnData<DST>) dst);
            }
            else if (src.GetType() == typeof(object[]))
            {
                ListValueUtil.Copy<object, DST>((object[]) src, (ColumnData<DST>) dst);
            }
            else
            {
                AssertUtil.DebugAssert("ReplaceColumnDataValue", false, string.Format("src array type {0} is not supported", src.GetType()), "", null);
            }
        }

        /// <summary>
        /// Restores one saved value into a live data object, converting it to the shape the object
        /// currently holds. It has three main paths: list parameters (by current value type), set
        /// parameters (delegated to SetDataValues), and scalar parameters (converted to the current
        /// value's type). Any exception is caught and written to Trace with the key and value, so
        /// one bad entry never stops the caller's loop.
        /// </summary>
        private static void SetDataValue(IDataObject obj, object val, bool nonClipping)
        {
            try
            {
                IListParameter parameter = obj as IListParameter;
                ISetParameter setParameter = obj as ISetParameter;
                if (parameter != null)
                {
                    Keysight.Ccl.Api.UI.ListValue currentValue;
                    Keysight.Ccl.Api.UI.ListValue listValue;
                    Type elementType;
                    Type columnDataType;
                    Array src;
                    Array enumArray;
                    Array defaultArray;
                    // A value of the ListValue type visible through this file's using directives
                    // is rebuilt into a new Keysight.Ccl.Api.UI.ListValue from its ToArray. A
                    // value already of the Ccl type is assigned directly.
                    if ((val is ListValue))
                    {
                        var sharedValue = val as ListValue;
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(sharedValue.ToArray());
                        return;
                    }
                    else if (((listValue = val as Keysight.Ccl.Api.UI.ListValue) != null))
                    {
                        parameter.Value = listValue;
                        return;
                    }

                    // From here val is treated as an Array. A non-array val leaves src null, and
                    // the first use of src throws into the outer catch.
                    currentValue = parameter.Value;
                    elementType = currentValue.ElementType;
                    src = val as Array;
                    // Enum lists: each stored int is turned back into an enum member. Numbers that
                    // are not defined members leave that element at the default value
                    // Array.CreateInstance gives it, the enum's zero value.
                    if (elementType.IsEnum)
                    {
                        enumArray = Array.CreateInstance(elementType, src.Length);
                        for (int i = 0; i < src.Length; i++)
                        {
                            // The (int) unbox needs each stored element to be a boxed int. Any
                            // other element type throws and ends the whole assignment through the
                            // outer catch.
                            object enumValue = ConvertToEnum((int) src.GetValue(i), elementType);
                            if (enumValue != null)
                            {
                                enumArray.SetValue(enumValue, i);
                            }
                        }
                        // When the parameter currently holds a ColumnData<>, the result is wrapped
                        // in a ColumnData of the enum type so the parameter keeps its wrapper
                        // kind.
                        if ((parameter.Value.GetType().IsGenericType && (parameter.Value.GetType().GetGenericTypeDefinition() == typeof(ColumnData<>))))
                        {
                            columnDataType = typeof(ColumnData<>).MakeGenericType(new Type[] { elementType });
                            parameter.Value = (Keysight.Ccl.Api.UI.ListValue)Activator.CreateInstance(columnDataType, new object[] { enumArray });
                        }
                        else
                        {
                            parameter.Value = new Keysight.Ccl.Api.UI.ListValue(enumArray);
                        }
                    }
                    else if (((((ISetting) parameter).Key == "AmpcorDescription") || (((ISetting) parameter).Key == "AmpcorComment")))
                    {
                        defaultArray = parameter.DefaultValue.ToArray();
                        for (int i = 0; i < src.Length; i++)
                        {
                            defaultArray.SetValue(src.GetValue(i), i);
                        }
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(defaultArray);
                    }
                    else if ((parameter.Value.GetType().IsGenericType && (parameter.Value.GetType().GetGenericTypeDefinition() == typeof(ColumnData<>))))
                    {
                        if (parameter.Value.GetType() == typeof(ColumnData<bool>))
                        {
                            ReplaceColumnDataValue<bool>(src, (ColumnData<bool>) parameter.Value);
                        }
                        else if (parameter.Value.GetType() == typeof(ColumnData<string>))
                        {
                            ReplaceColumnDataValue<string>(src, (ColumnData<string>) parameter.Value);
                        }
                        else if (parameter.Value.GetType() == typeof(ColumnData<float>))
                        {
                            ReplaceColumnDataValue<float>(src, (ColumnData<float>) parameter.Value);
                        }
                        else if (parameter.Value.GetType() == typeof(ColumnData<double>))
                        {
                            ReplaceColumnDataValue<double>(src, (ColumnData<double>) parameter.Value);
                        }
                        else if (parameter.Value.GetType() == typeof(ColumnData<int>))
                        {
                            ReplaceColumnDataValue<int>(src, (ColumnData<int>) parameter.Value);
                        }
                        else if (parameter.Value.GetType() == typeof(ColumnData<byte>))
                        {
                            ReplaceColumnDataValue<byte>(src, (ColumnData<byte>) parameter.Value);
                        }
                        else if (parameter.Value.GetType() == typeof(ColumnData<System.Enum>))
                        {
                            ReplaceColumnDataValue<System.Enum>(src, (ColumnData<System.Enum>) parameter.Value);
                        }
                        else
                        {
                            AssertUtil.DebugAssert("SetDataValue:ColumnData<>", false, string.Format("{0} is not supported", parameter.Value.GetType()), "", null);
                        }
                    }
                    else if ((parameter.Value.GetType().IsGenericType && (parameter.Value.GetType().GetGenericTypeDefinition() == typeof(SAListValue<>))))
                    {
                        if (parameter.Value.GetType() == typeof(SAListValue<float>))
                        {
                            ReplaceSAListValue<float>(src, parameter);
                        }
                        else if (parameter.Value.GetType() == typeof(SAListValue<double>))
                        {
                            ReplaceSAListValue<double>(src, parameter);
                        }
                        else if (parameter.Value.GetType() == typeof(SAListValue<int>))
                        {
                            ReplaceSAListValue<int>(src, parameter);
                        }
                        else if (parameter.Value.GetType() == typeof(SAListValue<byte>))
                        {
                            ReplaceSAListValue<byte>(src, parameter);
                        }
                        else
                        {
                            parameter.Value = new Keysight.Ccl.Api.UI.ListValue(src);
                        }
                    }
                    else if (src.GetType() == typeof(float[][]))
                    {
                        float[] array = (src as float[][]).ToOneDimensionArray<float, float>();
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(array);
                    }
                    else if (src.GetType() == typeof(double[][]))
                    {
                        double[] array = (src as double[][]).ToOneDimensionArray<double, double>();
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(array);
                    }
                    else if (src.GetType() == typeof(int[][]))
                    {
                        int[] array = (src as int[][]).ToOneDimensionArray<int, int>();
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(array);
                    }
                    else if (src.GetType() == typeof(byte[][]))
                    {
                        byte[] array = (src as byte[][]).ToOneDimensionArray<byte, byte>();
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(array);
                    }
                    else
                    {
                        parameter.Value = new Keysight.Ccl.Api.UI.ListValue(src);
                    }
                }
                else if (setParameter != null)
                {
                    // For entries listed as non-clipping, every numeric sub-parameter's MaxValue
                    // and MinValue are widened to the full double range before the values are set,
                    // so any limit check against them passes.
                    if (nonClipping)
                    {
                        foreach (object possibleValue in setParameter.GetKeys())
                        {
                            INumericParameter numericParameter = setParameter.GetParameter(possibleValue) as INumericParameter;
                            if (numericParameter != null)
                            {
                                numericParameter.MaxValue = double.MaxValue;
                                numericParameter.MinValue = double.MinValue;
                            }
                        }
                    }
                    setParameter.SetDataValues(val);
                }
                else
                {
                    object newValue;
                    // A scalar saved as an object[] is searched for one entry. It takes either a
                    // FrequencySetParameter.SaveRecallEntry keyed SignalInput.MW, or a nested pair
                    // whose first element equals boxed int 0, and uses its value. For example, {
                    // {1, 5.0}, {0, 3.0} } yields 3.0. If nothing matches, val stays the whole
                    // array and the conversion below fails into the catch.
                    if (val is object[])
                    {
                        object savedValue = null;
                        foreach (object entry in (object[]) val)
                        {
                            if ((entry is FrequencySetParameter.SaveRecallEntry) && ((FrequencySetParameter.SaveRecallEntry) entry).Key.Equals(SignalInput.MW))
                            {
                                savedValue = ((FrequencySetParameter.SaveRecallEntry) entry).Value;
                                break;
                            }
                            if (((entry as object[]) != null) && ((entry as object[])[0].Equals(0)))
                            {
                                savedValue = (entry as object[])[1];
                                break;
                            }
                        }
                        if (savedValue != null)
                        {
                            val = savedValue;
                        }
                    }
                    // The target type is the runtime type of the current value, so obj.Value must
                    // be non-null. An enum target needs val to be a boxed int, and other targets
                    // go through Convert.ChangeType, for example a saved int 10 to double 10.0.
                    Type valueType = obj.Value.GetType();
                    if (valueType.IsEnum)
                    {
                        newValue = ConvertToEnum((int) val, valueType);
                    }
                    else
                    {
                        newValue = Convert.ChangeType(val, valueType);
                    }
                    // A null result, meaning an int that is not a defined enum member, leaves the
                    // parameter untouched.
                    if (newValue != null)
                    {
                        if (nonClipping)
                        {
                            INumericParameter numericParameter = obj as INumericParameter;
                            if (numericParameter != null)
                            {
                                numericParameter.MaxValue = double.MaxValue;
                                numericParameter.MinValue = double.MinValue;
                            }
                        }
                        // If the recalled enum member is currently disabled but its
                        // DefaultEnableState is true, it is re-enabled first so the assignment can
                        // select it.
                        if (valueType.IsEnum)
                        {
                            EnumMemberInfo info = ((IEnumParameter) obj).GetEnumMemberInfo((Enum) newValue);
                            if (((info != null) && !info.Enabled) && info.DefaultEnableState)
                            {
                                info.Enabled = true;
                            }
                        }
                        obj.Value = newValue;
                        // A disabled object may not take the new value. In that case it is briefly
                        // enabled, assigned and disabled again, so the value is restored while the
                        // object stays disabled.
                        if (!obj.Enabled && !obj.Value.Equals(newValue))
                        {
                            obj.Enabled = true;
                            obj.Value = newValue;
                            obj.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The null-conditional keeps the trace message from throwing when obj is null. The
                // failure is logged and not rethrown.
                Trace.WriteLine(exception.ToString() + "\r\nSetDataValue: Failed to set data, key = " + ((ISetting) obj)?.Key + ", value = " + val);
            }
        }

        /// <summary>
        /// Recalls a saved table into this dictionary itself, with events and locks.
        /// </summary>
        public virtual void SetDataCollection(Hashtable table) => this.SetDataCollection(this, table);

        /// <summary>
        /// Full recall. Recalling events run over the tree, then values are restored, then Recalled
        /// events run. All three happen under DataObject.SyncRoot and then target's SyncRoot, the
        /// same order the collection methods take these locks. An exception leaves the remaining
        /// steps undone and propagates to the caller.
        /// </summary>
        public void SetDataCollection(DataDictionary target, Hashtable table)
        {
            try
            {
                lock (DataObject.SyncRoot)
                {
                    lock (target.SyncRoot)
                    {
                        InvokeRecallingEvents(target, table);
                        DoSetDataCollection(target, table, true);
                        InvokeRecalledEvents(target, table);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restores values without events or locks. Saved key names are first renamed in place in
        /// the caller's table through KeyConversionTable. Then every local entry whose key is found
        /// in the table is assigned, and entries with no saved value keep their current value.
        /// checkClipping false disables the non-clipping widening at this level. Child dictionaries
        /// recurse with the default of true.
        /// </summary>
        public static void DoSetDataCollection(DataDictionary target, Hashtable table, bool checkClipping= true)
        {
            ConvertKeynames(target, table);
            foreach (object key in new ArrayList(target.InnerHashtable.Keys))
            {
                object item = target.InnerHashtable[key];
                // An entry is treated as non-clipping only when it is in this dictionary's
                // NonClippingList and checkClipping is true.
                bool nonClipping = ((target._nonClippingList != null) && target._nonClippingList.Contains(key as string)) && checkClipping;
                IParameter parameter = item as IParameter;
                if (parameter != null)
                {
                    // A parameter is matched by its ISetting.Key. IParameter is tested before
                    // IParameterArray and nested dictionaries.
                    if (table.ContainsKey(((ISetting) parameter).Key))
                    {
                        SetDataValue(parameter, table[((ISetting) parameter).Key], nonClipping);
                    }
                    continue;
                }

                IParameterArray array = item as IParameterArray;
                if (array != null)
                {
                    if (!table.ContainsKey(((ISetting) array).Key))
                    {
                        continue;
                    }
                    object[] objArray;
                    try
                    {
                        // The saved value for an array must be an object[]. Otherwise the cast
                        // failure is asserted and the array is left unchanged.
                        objArray = (object[]) table[((ISetting) array).Key];
                    }
                    catch (InvalidCastException exception)
                    {
                        AssertUtil.DebugAssert("DataDictionary.SetDataCollection()", false, string.Format("{0} key={1}, array.Key={2}, table[array.Key].GetType().ToString()={3}", new object[] { exception.Message, key, ((ISetting) array).Key, table[((ISetting) array).Key].GetType() }), exception.StackTrace, null);
                        continue;
                    }
                    // Assigns only min(saved length, Size) elements. For example, 4 saved values
                    // into Size 6 set elements 0 to 3 and leave 4 and 5 as they were.
                    for (int i = 0; i < Math.Min(objArray.Length, array.Size); i++)
                    {
                        SetDataValue(array.Value[i] as IDataObject, objArray[i], nonClipping);
                    }
                    continue;
                }

                DataDictionary child = item as DataDictionary;
                if (child == null)
                {
                    IDataContainer container = item as IDataContainer;
                    if (container != null)
                    {
                        child = container.DataDictionary as DataDictionary;
                    }
                }
                // A child is restored only when the table has an entry under the child's Name. If
                // that entry is not a Hashtable, null is passed and the child's recall throws at
                // its first table lookup.
                if (child != null && table.Contains(child.Name))
                {
                    DoSetDataCollection(child, table[child.Name] as Hashtable);
                }
            }
        }

        /// <summary>
        /// Renames saved keys from old to new names in the passed table itself. The rename happens
        /// only when the old key exists and the new one does not. With a mapping A→B, {A:1} becomes
        /// {B:1}, while {A:1, B:2} is left unchanged. Entries are taken in the conversion table's
        /// order, so chained renames depend on that order.
        /// </summary>
        private static void ConvertKeynames(DataDictionary target, Hashtable table)
        {
            if (target.KeyConversionTable != null)
            {
                foreach (KeyValuePair<string, string> pair in target.KeyConversionTable)
                {
                    string oldKey = pair.Key;
                    string newKey = pair.Value;
                    if (table.Contains(oldKey) && !table.Contains(newKey))
                    {
                        table.Add(newKey, table[oldKey]);
                        table.Remove(oldKey);
                    }
                }
            }
        }

        /// <summary>
        /// Resets every local entry whose SaveRecallType shares a bit with type, then recurses into
        /// all child dictionaries, which apply the same filter to their own entries. For a set
        /// parameter, each sub-parameter is preset individually and the set itself is not. A
        /// parameter array is preset as a whole, and only when its Size is above 0.
        /// </summary>
        private void DoPreset(Agilent.SA.Serialize.SaveRecallType type)
        {
            lock (DataObject.SyncRoot)
            {
                // InnerHashtable.SyncRoot is the same object this.SyncRoot returns, so this is
                // this dictionary's own lock.
                lock (base.InnerHashtable.SyncRoot)
                {
                    foreach (object key in new ArrayList(base.InnerHashtable.Keys))
                    {
                        try
                        {
                            object item = base.InnerHashtable[key];
                            IDataObject dataObject = item as IDataObject;
                            if (dataObject != null)
                            {
                                if ((((int) GetSaveRecallFlag(dataObject)) & ((int) type)) != 0)
                                {
                                    ISetParameter parameter = item as ISetParameter;
                                    if (parameter != null)
                                    {
                                        try
                                        {
                                            foreach (object subKey in parameter.GetKeys())
                                            {
                                                IParameter subParameter = parameter.GetParameter(subKey);
                                                if(subParameter != null)
                                                {
                                                    ((ISetting)subParameter).Preset();
                                                }
                                            }
                                            // The continue skips the direct Preset call below, so
                                            // a set parameter is reset only through its
                                            // sub-parameters.
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                            throw;
                                        }
                                    }
                                    ((ISetting) dataObject).Preset();
                                }
                                continue;
                            }
                            IParameterArray array = item as IParameterArray;
                            if ((array != null) && (array.Size > 0))
                            {
                                if ((((int) GetSaveRecallFlag(array)) & ((int) type)) != 0)
                                {
                                    ((ISetting) array).Preset();
                                }
                                continue;
                            }

                            // Children are found directly or through an IDataContainer. They are
                            // always visited, because the type filter is applied to their own
                            // entries inside the recursive call.
                            DataDictionary target = item as DataDictionary;
                            if (target == null)
                            {
                                IDataContainer container = item as IDataContainer;
                                if (container != null)
                                {
                                    target = container.DataDictionary as DataDictionary;
                                }
                            }
                            if (target != null)
                            {
                                target.DoPreset(type);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public preset entry point. Presetting events go out across the tree, then DoPreset
        /// resets the matching entries, then Presetted events follow. All of it runs under
        /// DataObject.SyncRoot and this dictionary's lock. Monitor locks are reentrant, so taking
        /// DataObject.SyncRoot again inside does not block.
        /// </summary>
        public void PresetDataObjects(Agilent.SA.Serialize.SaveRecallType type)
        {
            try
            {
                lock (DataObject.SyncRoot)
                {
                    lock (this.SyncRoot)
                    {
                        this.InvokePresettingEvent(type);
                        lock (DataObject.SyncRoot)
                        {
                            this.DoPreset(type);
                        }
                        this.InvokePresettedEvent(type);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes a local entry under the lock. Hashtable.Remove does nothing for a missing key,
        /// and a parent's entry of the same name is never touched.
        /// </summary>
        public void Remove(string name)
        {
            lock (this.SyncRoot)
            {
                base.InnerHashtable.Remove(name);
            }
        }

        /// <summary>
        /// Looks up through the indexer, so the parent chain is searched when SearchUpper is set. A
        /// missing key or a stored null only raises a debug assert, and null is still returned.
        /// </summary>
        public object SafeGet(string key)
        {
            object item = this[key];
            if (item == null)
            {
                AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGet({1})", this.Name, key), false, string.Format("this[{0}] is null", key), "", null);
            }
            return item;
        }

        /// <summary>
        /// Lets one call override SearchUpper for this level. The fallback uses the parent's
        /// indexer, which then follows the parent's own SearchUpper setting. A missing or null
        /// result is asserted and returned as null.
        /// </summary>
        public object SafeGet(string key, bool searchUpperForThisSearch)
        {
            object target = null;
            if (base.InnerHashtable.ContainsKey(key))
            {
                target = base.InnerHashtable[key];
            }
            else if ((this.Parent != null) && searchUpperForThisSearch)
            {
                target = this.Parent[key];
            }

            if (target == null)
            {
                AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGet({1})", this.Name, key), false, string.Format("this[{0}] is null", key), "", null);
            }
            return target;
        }

        /// <summary>
        /// Strict typed lookup. A missing or null entry throws KeyNotFoundException while
        /// ThrowNullCheckFailExceptions is true, and returns null otherwise. A value of the wrong
        /// type throws InvalidCastException from SafeGetIfExists.
        /// </summary>
        public TOut SafeGet<TOut>(string key) where TOut : class
        {
            TOut item = this.SafeGetIfExists<TOut>(key);
            if (item == null)
            {
                string message = string.Format("this[{0}] is null", key);
                string failedString = string.Format("DataDictionary(Name={0}).SafeGet<{1}>({2})", this.Name, typeof(TOut).Name, key);
                if (ThrowNullCheckFailExceptions)
                {
                    AssertUtil.DebugAssert(failedString, false, message, "", null);
                    throw new KeyNotFoundException("DataDictionary does not contain the key: " + key);
                }
            }
            return item;
        }

        /// <summary>
        /// Lenient typed lookup. It returns null when nothing is found, including through the
        /// parent chain, and otherwise casts the value. A failed cast is asserted and rethrown, so
        /// this only tolerates a missing key, not a wrong type.
        /// </summary>
        public TOut SafeGetIfExists<TOut>(string key) where TOut : class
        {
            TOut result;
            result = default(TOut);
            object item = this[key];
            if (item != null)
            {
                try
                {
                    result = (TOut) item;
                }
                catch (InvalidCastException exception)
                {
                    AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGet<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Cast failed from {0} to {1}", item.GetType().ToString(), typeof(TOut).Name), string.Empty, exception);
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an entry's underlying value rather than the entry object. The entry itself is
        /// returned when it is already assignable to TOut. Otherwise it unwraps scalar parameters,
        /// enum parameters (as SCPI string or enum value), list parameters (as List&lt;T&gt;) and
        /// parameter arrays (as typed lists). Unsupported types and a missing key raise a debug
        /// assert and return default(TOut). A cast that does not fit TOut is asserted and rethrown.
        /// </summary>
        public TOut SafeGetValue<TOut>(string key)
        {
            object item = this[key];
            if (item != null)
            {
                Type type = item.GetType();
                try
                {
                    // Checked first, so asking for the parameter's own interface type returns the
                    // parameter object, not its value.
                    if ((typeof(TOut) == type) || typeof(TOut).IsAssignableFrom(type))
                    {
                        return (TOut) item;
                    }
                    if (typeof(IParameter).IsAssignableFrom(type))
                    {
                        if (typeof(IDoubleParameter).IsAssignableFrom(type))
                        {
                            // Boxing and then casting requires TOut to be exactly the value's
                            // type. For example, asking a double parameter for int throws
                            // InvalidCastException, which the catch below asserts and rethrows.
                            return (TOut) (object) (item as IDoubleParameter).Value;
                        }
                        if (typeof(IIntParameter).IsAssignableFrom(type))
                        {
                            return (TOut) (object) (item as IIntParameter).Value;
                        }
                        if (typeof(IBooleanParameter).IsAssignableFrom(type))
                        {
                            return (TOut) (object) (item as IBooleanParameter).Value;
                        }
                        if (typeof(IEnumParameter).IsAssignableFrom(type))
                        {
                            // For TOut string, the current enum value is mapped to its SCPI string
                            // by scanning Members for an EnumValue that compares equal. If none
                            // matches, an empty string is returned after the assert.
                            if (typeof(TOut) == typeof(string))
                            {
                                IEnumParameter param = (IEnumParameter) item;
                                foreach (DictionaryEntry entry in param.Members)
                                {
                                    EnumMemberInfo info = (EnumMemberInfo) entry.Value;
                                    if (info.EnumValue.CompareTo(param.Value) == 0)
                                    {
                                        return (TOut) (object) info.SCPIString;
                                    }
                                }
                                AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Cannot find SCPI string for IEnumParameter value: Value={0}", param.Value.ToString()), "", null);
                                return (TOut) (object) string.Empty;
                            }
                            if (typeof(Enum).IsAssignableFrom(typeof(TOut)))
                            {
                                return (TOut) (object) (item as IEnumParameter).Value;
                            }
                            AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, "The specified type is not supported as the value of the given IEnumParameter.", "", null);
                            return default(TOut);
                        }
                        if (typeof(IStringParameter).IsAssignableFrom(type))
                        {
                            return (TOut) (object) (item as IStringParameter).Value;
                        }
                        // Float and double SAListParameter values are copied into new List<float>
                        // or List<double> instances through ListValueUtil.Copy. TOut must accept
                        // that list type for the cast to succeed.
                        if (typeof(SAListParameter<float>).IsAssignableFrom(type))
                        {
                            SAListValue<float> val = (item as SAListParameter<float>).Value;
                            List<float> list = new List<float>();
                            ListValueUtil.Copy<float>(val, list);
                            return (TOut) (object) list;
                        }
                        if (typeof(SAListParameter<double>).IsAssignableFrom(type))
                        {
                            SAListValue<double> val = (item as SAListParameter<double>).Value;
                            List<double> list = new List<double>();
                            ListValueUtil.Copy<double>(val, list);
                            return (TOut) (object) list;
                        }
                        // For a general list parameter, the runtime type of its ElementType object
                        // decides the result list type. Each element is unboxed to double, int or
                        // bool, or mapped to its SCPI string for enums.
                        if (typeof(IListParameter).IsAssignableFrom(type))
                        {
                            IListParameter parameter = item as IListParameter;
                            Type elementType = parameter.ElementType.GetType();
                            int length = parameter.Value.Length;
                            if (typeof(IDoubleParameter).IsAssignableFrom(elementType))
                            {
                                List<double> list = new List<double>(length);
                                for (int i = 0; i < length; i++)
                                {
                                    list.Add((double) parameter.Value[i]);
                                }
                                return (TOut) (object) list;
                            }
                            if (typeof(IIntParameter).IsAssignableFrom(elementType))
                            {
                                List<int> list = new List<int>(length);
                                for (int i = 0; i < length; i++)
                                {
                                    list.Add((int) parameter.Value[i]);
                                }
                                return (TOut) (object) list;
                            }
                            if (typeof(IBooleanParameter).IsAssignableFrom(elementType))
                            {
                                List<bool> list = new List<bool>(length);
                                for (int i = 0; i < length; i++)
                                {
                                    list.Add((bool) parameter.Value[i]);
                                }
                                return (TOut) (object) list;
                            }
                            if (typeof(IEnumParameter).IsAssignableFrom(elementType))
                            {
                                IEnumParameter elementParameter = (IEnumParameter) parameter.ElementType;
                                List<string> list = new List<string>(length);
                                for (int i = 0; i < length; i++)
                                {
                                    bool found = false;
                                    foreach (DictionaryEntry entry in elementParameter.Members)
                                    {
                                        EnumMemberInfo info = (EnumMemberInfo) entry.Value;
                                        if (info.EnumValue.CompareTo(parameter.Value[i]) == 0)
                                        {
                                            list.Add(info.SCPIString);
                                            found = true;
                                            break;
                                        }
                                    }
                                    // An element with no matching member gets an empty string at
                                    // its position, so the list length always equals the
                                    // parameter's length.
                                    if (!found)
                                    {
                                        AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Cannot find SCPI string for enum IListParameter element: index={0}, Value={1}", i, parameter.Value[i].ToString()), "", null);
                                        list.Add(string.Empty);
                                    }
                                }
                                return (TOut) (object) list;
                            }
                            AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("IListParameter with element type {0} is not supported.", elementType.ToString()), "", null);
                            return default(TOut);
                        }
                        AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Parameter type {0} is not supported.", type.ToString()), "", null);
                        return default(TOut);
                    }
                    // Parameter arrays become typed lists of their elements' values. Double, int,
                    // bool and string arrays give List of the same type, and enum arrays give
                    // List<string> of SCPI strings. The count comes from the array's Value list.
                    if (typeof(IParameterArray).IsAssignableFrom(type))
                    {
                        ArrayList elements = (item as IParameterArray).Value;
                        int count = elements.Count;
                        IList list = null;
                        if (typeof(IDoubleParameterArray).IsAssignableFrom(type))
                        {
                            list = new List<double>(count);
                            IDoubleParameterArray array = (IDoubleParameterArray) item;
                            for (int i = 0; i < count; i++)
                            {
                                list.Add(array[i].Value);
                            }
                        }
                        else if (typeof(IIntParameterArray).IsAssignableFrom(type))
                        {
                            list = new List<int>(count);
                            IIntParameterArray array = (IIntParameterArray) item;
                            for (int i = 0; i < count; i++)
                            {
                                list.Add(array[i].Value);
                            }
                        }
                        else if (typeof(IBooleanParameterArray).IsAssignableFrom(type))
                        {
                            list = new List<bool>(count);
                            IBooleanParameterArray array = (IBooleanParameterArray) item;
                            for (int i = 0; i < count; i++)
                            {
                                list.Add(array[i].Value);
                            }
                        }
                        else if (typeof(IStringParameterArray).IsAssignableFrom(type))
                        {
                            list = new List<string>(count);
                            IStringParameterArray array = (IStringParameterArray) item;
                            for (int i = 0; i < count; i++)
                            {
                                list.Add(array[i].Value);
                            }
                        }
                        else
                        {
                            // Any array kind not matched above and not an enum array is
                            // unsupported and returns default(TOut) after the assert.
                            if (!typeof(IEnumParameterArray).IsAssignableFrom(type))
                            {
                                AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("IParameterArray type {0} is not supported.", type.ToString()), "", null);
                                return default(TOut);
                            }
                            list = new List<string>(count);
                            IEnumParameterArray array = (IEnumParameterArray) item;
                            for (int i = 0; i < count; i++)
                            {
                                IEnumParameter param = array[i];
                                bool found = false;
                                foreach (DictionaryEntry entry in param.Members)
                                {
                                    EnumMemberInfo info = (EnumMemberInfo) entry.Value;
                                    if (info.EnumValue.CompareTo(param.Value) == 0)
                                    {
                                        list.Add(info.SCPIString);
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    AssertUtil.DebugAssert("DataDictionary.SafeGetValue()", false, "Cannot find SCPI string for IEnumParameterArray element.", string.Format("key={0}, index={1}, Value={2}", key, i, param.Value.ToString()), null);
                                    list.Add(string.Empty);
                                }
                            }
                        }
                        // The built list is cast to TOut, so TOut must be a type the list is
                        // assignable to, such as List<double> or IList.
                        return (TOut) list;
                    }
                    AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Type {0} is not supported.", type.ToString()), "", null);
                    return default(TOut);
                }
                catch (InvalidCastException exception)
                {
                    AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Cast failed to {0}", typeof(TOut).Name), string.Empty, exception);
                    throw;
                }
            }
            // A key not found locally or through the parent chain is asserted and default(TOut) is
            // returned, without throwing.
            AssertUtil.DebugAssert(string.Format("DataDictionary(Name={0}).SafeGetValue<{1}>({2})", this.Name, typeof(TOut).Name, key), false, string.Format("Entry for key {0} was not found in the DataDictionary.", key), "", null);
            return default(TOut);
        }

        /// <summary>
        /// Keys listed here are recalled with widened numeric limits by DoSetDataCollection and
        /// CopyTo. Reading the property creates the list on first use, so callers can add to it
        /// directly.
        /// </summary>
        public virtual List<string> NonClippingList => 
            this._nonClippingList ?? (this._nonClippingList = new List<string>());

        /// <summary>
        /// Ancestor consulted by Contains, the string indexer and SafeGet when a name is not found
        /// locally.
        /// </summary>
        public virtual IDataDictionary Parent { get; set; }

        /// <summary>
        /// When false, lookups and writes through the indexer stay at this level and never reach
        /// Parent.
        /// </summary>
        public bool SearchUpper { get; set; }

        /// <summary>
        /// Maps old saved key names to current ones. ConvertKeynames applies it to each recalled
        /// table before values are matched.
        /// </summary>
        public IDictionary<string, string> KeyConversionTable { get; set; }

        /// <summary>
        /// Non-generic IDictionary access. Only string keys are accepted, and any other key type
        /// throws ArgumentException in both getter and setter.
        /// </summary>
        public object this[object key]
        {
            get
            {
                if (key is string)
                {
                    return this[(string) key];
                }
                throw new ArgumentException("Can't use non-string keys in data dictionary", "key");
            }
            set
            {
                if (key is string)
                {
                    this[(string) key] = value;
                }
                else
                {
                    throw new ArgumentException("Can't use non-string keys in data dictionary", "key");
                }
            }
        }

        /// <summary>
        /// Getter returns the local entry when present. Otherwise it delegates to Parent when
        /// SearchUpper is set, or returns null. A key stored with a null value also reads as null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                if (base.InnerHashtable.ContainsKey(name))
                {
                    return base.InnerHashtable[name];
                }
                if ((this.Parent != null) && this.SearchUpper)
                {
                    return this.Parent[name];
                }
                return null;
            }
            set
            {
                // A local entry is overwritten. A name found only in an ancestor is written
                // through to the parent, not shadowed here. A completely unknown name is added
                // locally.
                lock (this.SyncRoot)
                {
                    if (this.Contains(name))
                    {
                        if (base.InnerHashtable.ContainsKey(name))
                        {
                            base.InnerHashtable[name] = value;
                        }
                        else if ((this.Parent != null) && this.SearchUpper)
                        {
                            this.Parent[name] = value;
                        }
                        else
                        {
                            base.InnerHashtable.Add(name, value);
                        }
                    }
                    else
                    {
                        base.InnerHashtable.Add(name, value);
                    }
                }
            }
        }

        /// <summary>
        /// Keys exposes only the local entries, never the parent's.
        /// </summary>
        public ICollection Keys =>
            base.InnerHashtable.Keys;

        public ICollection Values =>
            base.InnerHashtable.Values;

        public bool IsFixedSize =>
            base.InnerHashtable.IsFixedSize;

        public bool IsReadOnly =>
            base.InnerHashtable.IsReadOnly;

        public bool IsSynchronized =>
            base.InnerHashtable.IsSynchronized;

        /// <summary>
        /// Same object as InnerHashtable.SyncRoot. Add, Remove, the indexer setter, CopyTo and the
        /// collection and recall routines lock on it.
        /// </summary>
        public object SyncRoot =>
            base.InnerHashtable.SyncRoot;

        /// <summary>
        /// Preset, save and recall events are raised by the Invoke* helpers, parent first and then
        /// each child dictionary, with SaveRecallTypeArgs or SaveRecallValuesTableArgs as the event
        /// data.
        /// </summary>
        public event EventHandler Presetting;
        public event EventHandler Presetted;
        public event EventHandler Saving;
        public event EventHandler Saved;
        public event EventHandler Recalling;
        public event EventHandler Recalled;

        /// <summary>
        /// Used as the key of this dictionary's sub-table in a parent's collected table, and by
        /// recall to find that sub-table again.
        /// </summary>
        public string Name { get; set; }
    }
}
