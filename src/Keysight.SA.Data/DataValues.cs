using System;
using System.Diagnostics;
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.NativeMemory.Arrays;

namespace Keysight.SA.Data
{
    /// <summary>
    ///     A one-dimensional array value that holds native double.
    /// </summary>
    public class NativeDoubleListValue : SAListValue, IResourceLifeCycle
    {
        /// <summary>
        /// Holds the native buffer only when built from a NativeArray&lt;double&gt;. It stays null
        /// for values built from a managed array or a scalar, so the indexer and Length fall back
        /// to the base class storage.
        /// </summary>
        private NativeArray<double> _dataArray;

        /// <summary>
        ///     Constructs a native array value using the NativeArray.
        /// </summary>
        /// <param name="array"> The supplied array. The values in the supplied array will be used.</param>
        public NativeDoubleListValue(NativeArray<double> array)
            : base(array, typeof(double), array.Length, array.SyncRoot)
        {
            // The base class is handed the same native array and its SyncRoot, so base-class
            // access and this field see one buffer under one lock.
            _dataArray = array;
        }

        /// <summary>
        /// Constructs an array value using the supplied managed array.
        /// </summary>
        /// <param name="array">The supplied array.</param>
        public NativeDoubleListValue(Array array)
            : base(array)
        {
        }

        /// <summary>
        /// Constructs an array value of size 1 using the given scalar value as the sole element.
        /// </summary>
        /// <param name="value">The value to be contained in the newly created array.</param>
        private NativeDoubleListValue(ValueType value)
            : base(value)
        {
        }

        /// <summary>
        /// Constructs an array value using the supplied array, and starting from the given offset.
        /// </summary>
        /// <param name="array">The supplied array. The values in the supplied array will be copied.</param>
        /// <param name="offset">The offset from which to copy the content in the supplied array.</param>
        /// <param name="length">The number of elements to copy, from the supplied array.</param>
        private NativeDoubleListValue(Array array, int offset, int length)
            : base(array, offset, length)
        {
        }

        /// <summary>
        /// Constructs an array value using the supplied array, and starting from the given offset.
        /// </summary>
        /// <param name="array">The supplied array. The values in the supplied array will be copied.</param>
        /// <param name="offset">The offset from which to copy the content in the supplied array.</param>
        /// <param name="length">The number of elements to copy, from the supplied array.</param>
        /// <param name="syncObject">The object to use synchronize access to this array value's content.</param>
        private NativeDoubleListValue(Array array, int offset, int length, object syncObject)
            : base(array, offset, length, syncObject)
        {
        }

        // Override the indexer implemented in SAListValue. For debug, we can call the field of the base class.
        new public double this[int index]
        {
            get
            {
                // If the function is used internally (exception occured)
                // to use the original data table
                if (null == _dataArray)
                {
                    // Values built from a managed array or a scalar have no native array, so they
                    // read through the base class storage.
                    return (double)base[index];
                }

                // This reads from the native buffer directly. Because the indexer is declared with
                // "new" rather than overridden, code holding an SAListValue reference gets the
                // base indexer instead.
                return NativeArray.At(_dataArray, index);
            }
        }

        /// <summary>
        ///     Returns the array as a <code>NativeArray</code> type.
        /// </summary>
        public NativeArray<double> RefArray
        {
            // This is null for values not built from a NativeArray<double>. The At extension
            // methods index through this array, so they apply only to native-backed values.
            get { return _dataArray; }
        }

        /// <summary>
        ///     Returns the length of the array.
        /// </summary>
        public int Length
        {
            get
            {
                // Length hides the base member rather than overriding it. A caller holding the
                // base type gets base.Length, not the native Count.
                if (null != _dataArray)
                {
                    return _dataArray.Count;
                }

                return base.Length;
            }
        }

        void IResourceLifeCycle.Prepare()
        {
            // This reverses Release by pointing the base storage back at the native buffer. It is
            // skipped when there is no native array or its handle is zero, so managed-backed
            // values keep whatever buffer they have.
            if (null != _dataArray && IntPtr.Zero != _dataArray.Handle)
            {
                AssignBuffer(_dataArray, 0, _dataArray.Length, _dataArray.SyncRoot);
            }
        }

        void IResourceLifeCycle.Release()
        {
            // Release swaps the base storage to a one-element managed array so the base class
            // holds no reference to the native buffer. _dataArray is left as is, so Prepare can
            // restore it. The indexer and Length keep reading the native array in between.
            double[] surrogateContainer = new double[1]; // A temporary container to replace the pointer objects.
            AssignBuffer(surrogateContainer, 0, surrogateContainer.Length, surrogateContainer.SyncRoot);
        }
    }

    /// <summary>
    ///     A parameter that holds a one-dimensional array.
    /// </summary>
    public class NativeDoubleListParameter : ListParameter, IResourceLifeCycle
    {
        public NativeDoubleListParameter()
        {
            base.ElementType = new DoubleParameter();
            // The default is a zero-length native array, so a new parameter starts with an empty
            // list backed by native memory.
            base.DefaultValue = new NativeDoubleListValue(new NativeArray<double>(0));
            base.Value = base.DefaultValue;

            // to guarantee the default list value can be set without any error.
            base.Value = base.DefaultValue;
            // Save and recall treat this list as a byte array.
            SaveRecallType = SaveRecallTypes.SaveRecallTypeByteArray;
        }

        public new NativeDoubleListValue Value
        {
            get { return (NativeDoubleListValue)base.Value; }
            set { base.Value = value; }
        }

        public new NativeDoubleListValue DefaultValue
        {
            get { return (NativeDoubleListValue)base.DefaultValue; }
            // The cast widens to ListValue for the base setter. Reading it back through this
            // property casts to NativeDoubleListValue again.
            set { base.DefaultValue = (ListValue)value; }
        }

        public new NativeDoubleListValue PreviousValue
        {
            get { return (NativeDoubleListValue)base.PreviousValue; }
        }

#pragma warning disable 0809
        /// <summary>
        ///     Having the parameter element type information is unnecessary because
        ///     the generic type provides that information already.
        /// </summary>
        [Obsolete("Obsolete because the generic type provides the element type information.")]
        new public IParameter ElementType
        {
            get
            {
                return base.ElementType;
            }
        }
#pragma warning restore 0809

        /// <summary>
        /// Value and PreviousValue are used without a null check, so both must be set before
        /// Prepare or Release runs. DefaultValue is allowed to be null.
        /// </summary>
        void IResourceLifeCycle.Prepare()
        {
            ((IResourceLifeCycle)Value).Prepare();
            ((IResourceLifeCycle)PreviousValue).Prepare();
            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Prepare();
            }
        }

        void IResourceLifeCycle.Release()
        {
            ((IResourceLifeCycle)Value).Release();
            ((IResourceLifeCycle)PreviousValue).Release();
            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Release();
            }
        }

        /// <summary>
        ///     Verify if the given value is of type NativeDoubleListValue
        /// </summary>
        /// <param name="val">The value to check.</param>
        /// <exception cref="DebugAssertExceptionFacade">
        ///     Raised when the given value is a different type than NativeDoubleListValue
        /// </exception>
        [Conditional("DEBUG")]
        private void DebugVerifyType(object val)
        {
            // A null value passes the check. Because of [Conditional("DEBUG")], calls and their
            // argument evaluation are removed in non-DEBUG builds.
            if (null == val) return;
            var type = val.GetType();
            // IsAssignableFrom also accepts subclasses of NativeDoubleListValue.
            AssertUtil.DebugAssert(GetType().ToString(), typeof(NativeDoubleListValue).IsAssignableFrom(type),
                "Invalid type is used.", "Key=" + Key + ", Invalid type=" + type);
        }
    }

    public static class DoubleListValueExtension
    {
        /// <summary>
        ///     Return the value at the given index
        /// </summary>
        /// <param name="val">The callee.</param>
        /// <param name="index">index in this list value</param>
        public static unsafe double At(this NativeDoubleListValue val, int index)
        {
            // The raw pointer is indexed with no bounds check here, so index must be within 0 to
            // Length - 1.
            return NativeArray.AsPointer(val.RefArray)[index];
        }

        /// <summary>
        ///     Set the value at the given index
        /// </summary>
        /// <param name="val">The callee</param>
        /// <param name="index">index in this list value</param>
        /// <param name="value">a new value to set</param>
        public static unsafe void At(this NativeDoubleListValue val, int index, double value)
        {
            // This writes straight into native memory with no bounds check or locking here.
            // Callers needing synchronization must take the SyncRoot themselves.
            NativeArray.AsPointer(val.RefArray)[index] = value;
        }

        /// <summary>
        ///     Determines whether the supplied native array has already been filled with the supplied value
        ///     and the count up to the supplied size.
        /// </summary>
        public static bool AlreadyFilled(this NativeDoubleListValue theArray, float theValue, int sampleN)
        {
            // A null list counts as not filled, so the caller goes on to fill it.
            if (null == theArray)
            {
                return false;
            }

            return NativeArray.AlreadyFilled(theArray.RefArray, theValue, sampleN);
        }
    }

    /// <summary>
    ///     A parameter array that holds native one-dimensional arrays.
    /// </summary>
    public class NativeDoubleListParameterArray : ListParameterArray, IResourceLifeCycle
    {
        #region Constructors

        /// <summary>
        ///     Constructs the default parameter array with all 8 values initialized to zero lists.
        /// </summary>
        public NativeDoubleListParameterArray()
        {
            Initialize();
        }

        #endregion

        /// <summary>
        ///     Produces a similar parameter array instance with the same type and element
        ///     type as this instance, but without copying the parameter objects.
        /// </summary>
        /// <returns>
        ///     An <code>IParameterArray</code> with the same static type,
        ///     but initialized with default valued parameters.
        /// </returns>
        protected override IParameterArray CreateSimilar()
        {
            // The exact type is constructed directly. Derived types go through Activator, which
            // needs a public parameterless constructor. If the created object is not an
            // IParameterArray, "as" yields null.
            if (GetType() == typeof(NativeDoubleListParameterArray))
            {
                return new NativeDoubleListParameterArray();
            }

            return Activator.CreateInstance(GetType()) as IParameterArray;
        }

        /// <summary>
        ///     Provides array-like access to the underlying parameter values.
        /// </summary>
        /// <param name="index">The index of the parameter to access.</param>
        /// <value>An instance of type NativeDoubleListParameter.</value>
        public new NativeDoubleListParameter this[int index]
        {
            get
            {
                // With no parameters created yet, any index returns null instead of throwing.
                // Otherwise an index outside m_Data throws from the list.
                return m_Data.Count > 0 ? (NativeDoubleListParameter)m_Data[index] : null;
            }
        }

        /// <summary>
        ///     Provides access to the default parameter array values.
        /// </summary>
        public new NativeDoubleListValue DefaultValue
        {
            get { return (NativeDoubleListValue)base.DefaultValue; }
            set { base.DefaultValue = (ListValue)value; }
        }

        /// <summary>
        ///     Returns an instance of NativeDoubleListParameter
        /// </summary>
        /// <returns>
        ///     An instance of NativeDoubleListParameter.
        /// </returns>
        protected override IParameter CreateParameter()
        {
            // Each element copies the array's Key and Enabled but starts with no format provider
            // and an empty format string.
            var param = new NativeDoubleListParameter
                {
                    Key = Key,
                    Enabled = Enabled,
                    FormatProvider = null,
                    FormatString = string.Empty
                };
            return param;
        }

        /// <summary>
        ///     Initializes all internal fields to the default value.
        /// </summary>
        private void Initialize()
        {
            // The array's default is a one-element managed array holding 0.0, not a native array.
            // Its Prepare therefore does nothing, and Release only replaces one managed buffer
            // with another.
            DefaultValue = new NativeDoubleListValue(new[] { default(double) });
            SaveRecallType = SaveRecallTypes.SaveRecallTypeByteArray;
        }

        #region IResourceLifeCycle Operation such as Prepare and Release

        void IResourceLifeCycle.Prepare()
        {
            // Elements are prepared before the default value. Entries that do not implement
            // IResourceLifeCycle are skipped.
            foreach (var data in m_Data)
            {
                var resource = data as IResourceLifeCycle;
                if (null == resource)
                {
                    continue;
                }
                resource.Prepare();
            }

            // DefaultValue can be null when a caller has cleared it through the setter.
            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Prepare();
            }
        }

        void IResourceLifeCycle.Release()
        {
            foreach (IResourceLifeCycle data in m_Data)
            {
                var resource = data as IResourceLifeCycle;
                if (null == resource)
                {
                    continue;
                }
                resource.Release();
            }

            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Release();
            }
        }
        #endregion

        /// <summary>
        ///     Verify if the given value is of type NativeDoubleListValue
        /// </summary>
        /// <param name="val">The value to check.</param>
        /// <exception cref="DebugAssertExceptionFacade">
        ///     Raised when the given value is a different type than NativeDoubleListValue
        /// </exception>
        [Conditional("DEBUG")]
        private void DebugVerifyType(object val)
        {
            if (null == val) return;
            var type = val.GetType();
            AssertUtil.DebugAssert(GetType().ToString(), typeof(NativeDoubleListValue).IsAssignableFrom(type),
                "Invalid type is used.", "Key=" + Key + ", Invalid type=" + type);
        }
    }

    /// <summary>
    ///     A one-dimensional array value that holds native single.
    /// </summary>
    public class NativeSingleListValue : SAListValue, IResourceLifeCycle
    {
        /// <summary>
        /// This mirrors the double field: it is null unless built from a NativeArray&lt;float&gt;,
        /// and then the indexer and Length use the base class storage.
        /// </summary>
        private NativeArray<float> _dataArray;

        /// <summary>
        ///     Constructs a native array value using the NativeArray.
        /// </summary>
        /// <param name="array"> The supplied array. The values in the supplied array will be used.</param>
        public NativeSingleListValue(NativeArray<float> array)
            : base(array, typeof(float), array.Length, array.SyncRoot)
        {
            // The base class shares this native array and its SyncRoot.
            _dataArray = array;
        }

        /// <summary>
        /// Constructs an array value using the supplied managed array.
        /// </summary>
        /// <param name="array">The supplied array.</param>
        public NativeSingleListValue(Array array)
            : base(array)
        {
        }

        /// <summary>
        /// Constructs an array value of size 1 using the given scalar value as the sole element.
        /// </summary>
        /// <param name="value">The value to be contained in the newly created array.</param>
        private NativeSingleListValue(ValueType value)
            : base(value)
        {
        }

        /// <summary>
        /// Constructs an array value using the supplied array, and starting from the given offset.
        /// </summary>
        /// <param name="array">The supplied array. The values in the supplied array will be copied.</param>
        /// <param name="offset">The offset from which to copy the content in the supplied array.</param>
        /// <param name="length">The number of elements to copy, from the supplied array.</param>
        private NativeSingleListValue(Array array, int offset, int length)
            : base(array, offset, length)
        {
        }

        /// <summary>
        /// Constructs an array value using the supplied array, and starting from the given offset.
        /// </summary>
        /// <param name="array">The supplied array. The values in the supplied array will be copied.</param>
        /// <param name="offset">The offset from which to copy the content in the supplied array.</param>
        /// <param name="length">The number of elements to copy, from the supplied array.</param>
        /// <param name="syncObject">The object to use synchronize access to this array value's content.</param>
        private NativeSingleListValue(Array array, int offset, int length, Object syncObject)
            : base(array, offset, length, syncObject)
        {
        }

        void IResourceLifeCycle.Prepare()
        {
            // The base storage is restored to the native buffer only when it exists and has a
            // nonzero handle.
            if (null != _dataArray && IntPtr.Zero != _dataArray.Handle)
            {
                AssignBuffer(_dataArray, 0, _dataArray.Length, _dataArray.SyncRoot);
            }
        }

        void IResourceLifeCycle.Release()
        {
            // A one-element managed float array detaches the base class from native memory.
            // _dataArray is kept so Prepare can reattach it.
            float[] surrogateContainer = new float[1]; // A temporary container to replace the pointer objects.
            AssignBuffer(surrogateContainer, 0, surrogateContainer.Length, surrogateContainer.SyncRoot);
        }

        // Override the indexer implemented in SAListValue. For debug, we can call the field of the base class.
        new public float this[int index]
        {
            get
            {
                // If the function is used internally (exception occured)
                // to use the original data table
                if (null == _dataArray)
                {
                    return (float)base[index];
                }

                // This reads native memory. Callers through an SAListValue reference get the base
                // indexer because this one hides rather than overrides.
                return NativeArray.At(_dataArray, index);
            }
        }

        /// <summary>
        ///     Returns the array as a <code>NativeArray</code> type.
        /// </summary>
        public NativeArray<float> RefArray
        {
            // This is null for values built from a managed array or a scalar, so the At extensions
            // need a native-backed value.
            get { return _dataArray; }
        }

        /// <summary>
        ///     Returns the length of the array.
        /// </summary>
        public int Length
        {
            get
            {
                // This hides base.Length, so the native Count is seen only through a
                // NativeSingleListValue reference.
                if (null != _dataArray)
                {
                    return _dataArray.Count;
                }

                return base.Length;
            }
        }
    }

    /// <summary>
    ///     Represents a native single array parameter.
    /// </summary>
    public class NativeSingleListParameter : ListParameter, IResourceLifeCycle
    {
        public NativeSingleListParameter()
        {
            base.ElementType = new DoubleParameter();
            // The default is an empty native float array.
            base.DefaultValue = new NativeSingleListValue(new NativeArray<float>(0));
            base.Value = base.DefaultValue;

            // to guarantee the default list value can be set without any error.
            base.Value = base.DefaultValue;
            SaveRecallType = SaveRecallTypes.SaveRecallTypeByteArray;
        }

        public new NativeSingleListValue Value
        {
            get { return (NativeSingleListValue)base.Value; }
            set { base.Value = value; }
        }

        public new NativeSingleListValue DefaultValue
        {
            get { return (NativeSingleListValue)base.DefaultValue; }
            set { base.DefaultValue = (ListValue)value; }
        }

        public new NativeSingleListValue PreviousValue
        {
            get { return (NativeSingleListValue)base.PreviousValue; }
        }

#pragma warning disable 0809
        /// <summary>
        /// Having the parameter element type information is unnecessary because
        /// the generic type provides that information already.
        /// </summary>
        [Obsolete("Obsolete because the generic type provides the element type information.")]
        new public IParameter ElementType
        {
            get
            {
                return base.ElementType;
            }
        }
#pragma warning restore 0809

        /// <summary>
        /// Value and PreviousValue must be non-null here. Only DefaultValue is checked.
        /// </summary>
        void IResourceLifeCycle.Prepare()
        {
            ((IResourceLifeCycle)Value).Prepare();
            ((IResourceLifeCycle)PreviousValue).Prepare();
            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Prepare();
            }
        }

        void IResourceLifeCycle.Release()
        {
            ((IResourceLifeCycle)Value).Release();
            ((IResourceLifeCycle)PreviousValue).Release();
            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Release();
            }
        }

        /// <summary>
        ///     Verify if the given value is of type NativeSingleListValue
        /// </summary>
        /// <param name="val">The value to check.</param>
        /// <exception cref="DebugAssertExceptionFacade">
        ///     Raised when the given value is a different type than NativeSingleListValue
        /// </exception>
        [Conditional("DEBUG")]
        private void DebugVerifyType(object val)
        {
            // A null value passes, and the whole call is dropped outside DEBUG builds.
            if (null == val) return;
            var type = val.GetType();
            AssertUtil.DebugAssert(GetType().ToString(), typeof(NativeSingleListValue).IsAssignableFrom(type),
                "Invalid type is used.", "Key=" + Key + ", Invalid type=" + type);
        }
    }

    public static class SingleListValueExtension
    {
        /// <summary>
        ///     Return the value at the given index
        /// </summary>
        /// <param name="val">The callee.</param>
        /// <param name="index">index in this list value</param>
        public static unsafe float At(this NativeSingleListValue val, int index)
        {
            // The pointer read is unchecked, so index must be below Length.
            return NativeArray.AsPointer(val.RefArray)[index];
        }

        /// <summary>
        ///     Set the value at the given index
        /// </summary>
        /// <param name="val">The callee</param>
        /// <param name="index">index in this list value</param>
        /// <param name="value">a new value to set</param>
        public static unsafe void At(this NativeSingleListValue val, int index, float value)
        {
            // This writes native memory directly, with no bounds check or lock taken here.
            NativeArray.AsPointer(val.RefArray)[index] = value;
        }

        /// <summary>
        ///     Determines whether the supplied native array has already been filled with the supplied value
        ///     and the count up to the supplied size.
        /// </summary>
        public static bool AlreadyFilled(this NativeSingleListValue theArray, float theValue, int sampleN)
        {
            // A null list reports not filled.
            if (null == theArray)
            {
                return false;
            }

            return NativeArray.AlreadyFilled(theArray.RefArray, theValue, sampleN);
        }
    }

    /// <summary>
    ///     Represents a native single array parameter array.
    /// </summary>
    public class NativeSingleListParameterArray : ListParameterArray, IResourceLifeCycle
    {
        #region Constructors

        /// <summary>
        ///     Constructs the default parameter array with all 8 values initialized to zero lists.
        /// </summary>
        public NativeSingleListParameterArray()
        {
            Initialize();
        }
        #endregion

        /// <summary>
        /// Produces a similar parameter array instance with the same type and element
        /// type as this instance, but without copying the parameter objects.
        /// </summary>
        /// <returns>
        ///     An <code>IParameterArray</code> with the same static type,
        ///     but initialized with default valued parameters.
        /// </returns>
        protected override IParameterArray CreateSimilar()
        {
            // Only the exact type is created with new. Subclasses need a public parameterless
            // constructor for Activator.
            if (GetType() == typeof(NativeSingleListParameterArray))
            {
                return new NativeSingleListParameterArray();
            }

            return Activator.CreateInstance(GetType()) as IParameterArray;
        }

        /// <summary>
        /// Provides array-like access to the underlying parameter values.
        /// </summary>
        /// <param name="index">The index of the parameter to access.</param>
        /// <value>An instance of type NativeSingleListParameter.</value>
        new public NativeSingleListParameter this[int index]
        {
            get
            {
                // This returns null for every index until parameters exist.
                return m_Data.Count > 0 ? (NativeSingleListParameter)m_Data[index] : null;
            }
        }

        /// <summary>
        /// Provides access to the default parameter array values.
        /// </summary>
        new public NativeSingleListValue DefaultValue
        {
            get { return (NativeSingleListValue)base.DefaultValue; }
            set { base.DefaultValue = (ListValue)value; }
        }

        /// <summary>
        /// Returns an instance of NativeSingleListParameter
        /// </summary>
        /// <returns>
        ///     An instance of NativeSingleListParameter.
        /// </returns>
        protected override IParameter CreateParameter()
        {
            // Key and Enabled are copied from the array, and the format settings are reset.
            var param = new NativeSingleListParameter
            {
                Key = Key,
                Enabled = Enabled,
                FormatProvider = null,
                FormatString = string.Empty
            };

            return param;
        }
        /// <summary>
        /// Initializes all internal fields to the default value.
        /// </summary>
        private void Initialize()
        {
            // The default is a one-element managed array holding 0, so Prepare leaves its storage
            // unchanged.
            DefaultValue = new NativeSingleListValue(new float[] { default(float) });
            SaveRecallType = SaveRecallTypes.SaveRecallTypeByteArray;
        }

        #region IResourceLifeCycle Operation such as Prepare and Release

        void IResourceLifeCycle.Prepare()
        {
            // Elements come first, then the default value. Non-participating entries are skipped.
            foreach (var data in m_Data)
            {
                var resource = data as IResourceLifeCycle;
                if (null == resource)
                {
                    continue;
                }
                resource.Prepare();
            }

            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Prepare();
            }
        }

        void IResourceLifeCycle.Release()
        {
            foreach (IResourceLifeCycle data in m_Data)
            {
                var resource = data as IResourceLifeCycle;
                if (null == resource)
                {
                    continue;
                }
                resource.Release();
            }

            if (null != DefaultValue)
            {
                ((IResourceLifeCycle)DefaultValue).Release();
            }
        }
        #endregion

        /// <summary>
        ///     Verify if the given value is of type NativeSingleListValue
        /// </summary>
        /// <param name="val">The value to check.</param>
        /// <exception cref="DebugAssertExceptionFacade">
        ///     Raised when the given value is a different type than NativeSingleListValue
        /// </exception>
        [Conditional("DEBUG")]
        private void DebugVerifyType(object val)
        {
            if (null == val) return;
            var type = val.GetType();
            AssertUtil.DebugAssert(GetType().ToString(), typeof(NativeSingleListValue).IsAssignableFrom(type),
                "Invalid type is used.", "Key=" + Key + ", Invalid type=" + type);
        }
    }
}
