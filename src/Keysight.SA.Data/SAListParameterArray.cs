using System.Diagnostics;

using Keysight.Ccl.Api.UI;

using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;

using Agilent.SA.Utils;

namespace Keysight.SA.Data
{
	/// <summary>
	/// It is nearly but not quite the same as SAParameterArray<IParameter>, but doesn't use that class
	/// So we can use its finer-grained events for PostValueChange, and its per-element notifications
	/// </summary>
	[System.ComponentModel.DesignerCategory("")]
	public class SAListParameterArray<T> : ListParameterArray, IResourceLifeCycle
	{
		public SAListParameterArray() : base()
		{
			Initialize();
		}
		
		protected override IParameterArray CreateSimilar()
		{
			// The exact type is created directly. A subclass is created by reflection and so needs
			// a public parameterless constructor, otherwise Activator throws.
			if (this.GetType() == typeof(SAListParameterArray<T>))
			{
				return new SAListParameterArray<T>();
			}
			else
			{
				return System.Activator.CreateInstance(this.GetType()) as IParameterArray;
			}
		}

		#region New Properties

		/// <summary>
		/// Since this is a ListParameterArray, the standard indexer is not typed.
		/// This typed indexer returns the proper type.
		/// </summary>
		public SAListParameter<T> this[int index]
		{
			get
			{
				// An empty array yields null for any index; on a non-empty array, an out-of-range
				// index throws from m_Data.
				if (m_Data.Count > 0)
				{
					return (SAListParameter<T>)m_Data[index];
				}
				return null;
			}
		}

		public new SAListValue<T> DefaultValue
		{
			get { return (SAListValue<T>)base.DefaultValue; }
			set { base.DefaultValue = (ListValue)value; }
		}
		#endregion

		protected override IParameter CreateParameter()
		{
			// Each element copies Key and Enabled from the array and has its format provider and
			// format string cleared.
			SAListParameter<T> newParam = new SAListParameter<T>();
			newParam.Key = this.Key;
			newParam.Enabled = this.Enabled;
			newParam.FormatProvider = null;
			newParam.FormatString = "";
			return newParam;
		}

		private void Initialize()
		{
			// Same one-element default(T) list as SAListParameter, with save/recall on.
			DefaultValue = new SAListValue<T>( new T[] { default(T) });
			SaveRecallType = (int)Agilent.SA.Serialize.SaveRecallType.SaveRecall;
		}
		
		#region IResourceLifeCycle Interface

		void IResourceLifeCycle.Prepare()
		{
			foreach (object entry in m_Data)
			{
				// Entries that do not implement IResourceLifeCycle are skipped.
				IResourceLifeCycle element = entry as IResourceLifeCycle;
				if (element != null)
				{
					element.Prepare();
				}
			}
			if (DefaultValue != null)
			{
				((IResourceLifeCycle)DefaultValue).Prepare();
			}
		}
		
		void IResourceLifeCycle.Release()
		{
			foreach (IResourceLifeCycle element in m_Data)
			{
				if (element != null)
				{
					element.Release();
				}
			}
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

			System.Type t = val.GetType();
			AssertUtil.DebugAssert(GetType().ToString(),
				typeof(SAListValue<T>).IsAssignableFrom(t),
				"Invalid type is used.", "Key=" + Key + ", Invalid type=" + t);
		}
	}
}
