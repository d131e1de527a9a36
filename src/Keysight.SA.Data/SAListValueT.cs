using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Agilent.Common.MemoryManager;
using Agilent.SA.InstInterfaces;
using Keysight.NativeMemory.Arrays;

namespace Keysight.SA.Data
{
	/// <summary>
	/// Contains a statically-typed, indexable, easily-iterable list. Also tracks the chunk size
	/// so optimal streaming is as easy and clear as possible.
	/// </summary>
	public class SAListValue<T> : SAListValue, IResourceLifeCycle
	{

		#region Constructor & Factory methods
		/// <summary>
		/// Requires the underlying list to be a more specific type than ListValue, tranfers that type
		/// to this template class, and provides typed strongly-named static methods.
		/// </summary>

		#region Constructors

		public SAListValue()
			: base(new T[1])
		{	
		}

		// Kept this c-tor for legacy (of struct V1.0.0) compatibility
		public SAListValue(ArraySegmentEx<T> array)
			: this(array.InnerArray(), array.InnerLowerBound, array.Length, array.SyncRoot, array)
		{
			// Keeping the segment lets Prepare rebind the buffer to the segment's current inner
			// array after Release.
			DataContainerArraySegment = array;
		}
		
		/// <summary>
		/// A plain array has no data container, so Prepare and Release leave this value untouched.
		/// </summary>
		public SAListValue(T[] array) : base(array)
	{	
	}

		public SAListValue(T[] array, int offset, int length, object syncObject = null, ArraySegmentEx<T> dataContainer = null)
			: base(array, offset, length, syncObject)
	{
			DataContainerArraySegment = dataContainer;
	}

		public SAListValue(NativeArray<T> array)
			: base(array, typeof(T), array.Length, array.SyncRoot)
		{
			DataContainerNativeArray = array;
		}

		#endregion // Constructors

		#endregion

		/// <summary>
		/// Typed element access.
		/// </summary>
		public new T this[int index]
		{
			get { return (T)base[index]; }
		}
	
		/// <summary>
		/// Instead of using this.ToArray<T>, which copies all of the items, use this function which simply returns the
		/// underlying array reference.
		/// </summary>
		/// <returns>Reference to the array.</returns>
	public IList<T> RefArray
	{
		get
		{
				// Returns the live buffer, not a copy, or null when the buffer is not an IList<T>.
				// Indices are shifted by RefArrayInnerOffset.
				return (base.Buffer as IList<T>);
		}
	}

		/// <summary>
		/// Instead of using this.ToArray<T>, which copies all of the items, use the offset property in conjunction with
		/// RefArray to get a portion of the full array.
		/// </summary>
		/// <returns>The offset or lower bound of the contained array.</returns>
		public int RefArrayInnerOffset
		{
			// Element 0 of this list sits at RefArray[RefArrayInnerOffset]; for example, with
			// offset 10, this[3] is RefArray[13].
			get { return base.Offset; }
		}
	
	/// <summary>
	/// Similar to a multi-dimensional array ([,]) but the dimensions aren't uniform (the
	/// dimensions of the nested arrays may be different).  For these reasons using [][]
	/// (where each [] is an array allocated on the heap) to store the dimension should work.
	/// </summary>
	/// <remarks>
	/// You can think of this as a jagged chart. The outer array has the size of 7999
	/// (except for the last sub array which may not be 7999 if the total length isn't divisible by 7999)
	/// where each element corresponds to a column. Each inner array has a size equal to the total amount of
	/// rows.
	/// The size of an scpi result buffer will fit in a single column of this jagged array
	/// without enourmous amounts of memory on the stack NOR in a single heap allocation
	/// Note: This method copies the entire array. It does NOT return a reference to the internal var
	/// </remarks>
	/// <returns></returns>
	public T[][] ToJaggedArray()
	{
			int maxColumn;
			// Note for array of D points, it takes D*sizeof(T) bytes of memory to store this array.
			// IOGetTraceDataBinNumPointsMaximum returns the number of points that fit into 83 kbytes.
			// The float view takes 1 byte per scpi point and hence the value returned represents the point length.
			// The double view takes 8 bytes per scpi point and hence the value needs to be divided by 8.
			if (typeof(T) == typeof(double))
				maxColumn = 7999;
			else maxColumn = 84975; 
			// Column length in elements: for double 7999 / 8 = 999, for float 84975 / 4 = 21243,
			// since Marshal.SizeOf gives 8 and 4.
			int maxElementsInColumn = maxColumn / Marshal.SizeOf(typeof(T));
		
		// For example, 2500 doubles give Ceiling(2500 / 999.0) = 3 columns: two of 999 and a last
		// one of 2500 - 2 * 999 = 502.
		int rowCount = (int)Math.Ceiling(this.Length / (double)maxElementsInColumn);
		T[][] array = new T[rowCount][];
		
		// With Length 0, rowCount is 0 and lastRow would be -1, so the empty outer array must be
		// returned before it is indexed.
		if (this.Length  == 0)
				return array;
		
		int controlPosition = 0;
		// this assignment is designed to reduce the number of memory page faults (increase CPU utilization) while maximizing amount of ram used <modified>
		int lastRow = rowCount - 1;
		for (int i = 0; i < lastRow; i++)
		{
			T[] subArray = new T[maxElementsInColumn];
			for (int j = 0; j < maxElementsInColumn; j++)
			{
				subArray[j] = this[controlPosition];
				controlPosition++;
			}
			array[i] = subArray;
		}
		// because of the smaller sized last element, the total memory for the subarray <Sort>, may be less than 80kB, which would cause a large number of page faults while sorting.
		// therefore, simply assign the last value to be the remianing length from the control position to the end of the jagged array
		int lengthOfLastRow = this.Length - (rowCount - 1) * maxElementsInColumn;
		array[lastRow]= new T[lengthOfLastRow];
		for (int i = 0; i < lengthOfLastRow; i++)
		 {
			 array[lastRow][i] = this[controlPosition];
			 controlPosition++;
		 }
			return array;
	}

	public ArraySegmentEx<T> DataContainerArraySegment { get; private set; }

		public NativeArray<T> DataContainerNativeArray { get; private set; }
		
	#region IResourceLifeCycle Interface

		void IResourceLifeCycle.Prepare()
		{
			// Prepare rebinds the buffer to whichever container backs this value, undoing Release,
			// which swaps in an empty array. A disposed native array is not reattached.
			if (DataContainerArraySegment != null)
			{
				T[] array = DataContainerArraySegment.InnerArray();
				if (array != null)
				{
					base.AssignBuffer(array, DataContainerArraySegment.InnerLowerBound,
						DataContainerArraySegment.Length, DataContainerArraySegment.SyncRoot);
				}
			}
			else if (DataContainerNativeArray != null && !DataContainerNativeArray.IsDisposed)
			{
				var arr = ((IList)this.DataContainerNativeArray);
				base.AssignBuffer(arr, 0, this.DataContainerNativeArray.Length, this.DataContainerNativeArray.SyncRoot);
			}	
		}
		
		void IResourceLifeCycle.Release()
		{
			// Values built from a plain T[] are never emptied, since they have no container to
			// restore from.
			if (DataContainerArraySegment != null || DataContainerNativeArray != null)
			{
				T[] array = new T[] { };
				base.AssignBuffer(array, 0, array.Length, array.SyncRoot);
			}
		}
		#endregion
		
	}
}
