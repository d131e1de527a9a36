/*
 * Wraps ListParameter so lists of T are read and written as SAListValue<T>. The constructor picks
 * the element parameter from T and sets a one-element default list holding default(T). The new
 * properties cast the base values to the typed list. Prepare and Release are forwarded to the
 * current and previous values, and to the default value when one is set. DebugVerifyType is only
 * compiled into DEBUG builds.
 */
using System;
using System.Diagnostics;

using Keysight.Ccl.Api.UI;

using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Utils;

namespace Keysight.SA.Data
{
	/// <summary>
	/// A statically typed subclass of ListParameter. Created for a typed list class.
	/// </summary>
	/// <typeparam name="T">List type</typeparam>
	[System.ComponentModel.DesignerCategory("")]
	public class SAListParameter<T> : ListParameter, IResourceLifeCycle
	{
		#region Constructor
		public SAListParameter()
		{
			// float shares DoubleParameter with double. Any T not listed here, such as a struct or
			// class, throws NotSupportedException.
			if (typeof(T) == typeof(double) || typeof(T) == typeof(float))
			{
				base.ElementType = new DoubleParameter();
			}
			else if (typeof(T) == typeof(int))
			{
				base.ElementType = new IntParameter();
			}
			else if (typeof(T) == typeof(bool))
			{
				base.ElementType = new BooleanParameter();
			}
			else if (typeof(T).IsEnum)
			{
				base.ElementType = new EnumParameter(typeof(T));
			}
			else if (typeof(T) == typeof(string))
			{
				base.ElementType = new StringParameter();
			}
			else
			{
				throw new NotSupportedException("Unsupported list type.");
			}

			// The default is a one-element list, e.g. { 0 } for int or { null } for string.
			DefaultValue = new SAListValue<T>(new T[] { default(T) });
			Value = DefaultValue;
			Value = DefaultValue;
			SaveRecallType = (int)Agilent.SA.Serialize.SaveRecallType.SaveRecall;
		}
		#endregion
		
		#region New properties
		public new SAListValue<T> Value
		{
			// The cast throws if the base holds a ListValue that is not an SAListValue<T>.
			get { return (SAListValue<T>)base.Value; }
			set { base.Value = (ListValue)value; }
		}

		public new SAListValue<T> DefaultValue
		{
			get { return (SAListValue<T>)base.DefaultValue; }
			set { base.DefaultValue = (ListValue)value; }
		}

		public new SAListValue<T> PreviousValue
		{
			get { return (SAListValue<T>)base.PreviousValue; }
		}

		[Obsolete("Obsolete because the generic type provides the element type information.")]
		public new IParameter ElementType
		{
			get { return base.ElementType; }
		}
		#endregion

		#region IResourceLifeCycle Interface
		/// <summary>
		/// Value and PreviousValue are cast and called without a null check. Only DefaultValue is
		/// skipped when it is null.
		/// </summary>
		void IResourceLifeCycle.Prepare()
		{
			((IResourceLifeCycle)Value).Prepare();
			((IResourceLifeCycle)PreviousValue).Prepare();
			if (DefaultValue != null)
			{
				((IResourceLifeCycle)DefaultValue).Prepare();
			}
		}

		void IResourceLifeCycle.Release()
		{
			((IResourceLifeCycle)Value).Release();
			((IResourceLifeCycle)PreviousValue).Release();
			if (DefaultValue != null)
			{
				((IResourceLifeCycle)DefaultValue).Release();
			}
		}

		#endregion

		[Conditional("DEBUG")]
		private void DebugVerifyType(object val)
		{
			if (val == null) { return; }

			Type t = val.GetType();
			AssertUtil.DebugAssert(GetType().ToString(),
				typeof(SAListValue<T>).IsAssignableFrom(t),
				"Invalid type is used.", "Key=" + Key + ", Invalid type=" + t);
		}
	}
}
