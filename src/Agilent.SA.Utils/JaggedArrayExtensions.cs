namespace Agilent.SA.Utils
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Joins the columns of a jagged array (as a long list is saved) back into one array.
    /// </summary>
    public static class JaggedArrayExtensions
    {
        /// <summary>
        /// The elements of all columns in order, each converted to <typeparamref name="TDst"/>.
        /// </summary>
        public static TDst[] ToOneDimensionArray<TSrc, TDst>(this TSrc[][] src)
        {
            int length = 0;
            foreach (TSrc[] column in src)
            {
                length += column.Length;
            }
            TDst[] array = new TDst[length];
            int index = 0;
            foreach (TSrc[] column in src)
            {
                if (typeof(TSrc) == typeof(TDst))
                {
                    Array.Copy(column, 0, array, index, column.Length);
                    index += column.Length;
                    continue;
                }
                foreach (TSrc element in column)
                {
                    array[index++] = (TDst)Convert.ChangeType(element, typeof(TDst), CultureInfo.InvariantCulture);
                }
            }
            return array;
        }
    }
}
