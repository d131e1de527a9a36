using System;
using System.Linq;
using System.Threading.Tasks;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Splits the half-open range [start, end) into contiguous chunks and runs them through
    /// Parallel.For. Each action call receives its own half-open sub-range.
    /// </summary>
    public class ParallelBatch
    {
        // We cache this value so it is not queried on every call.
        static int s_processorCount = Environment.ProcessorCount;
        
        /// <summary>
        /// Maximum degree of parallelism used for batching: twice the processor count.
        /// </summary>
        public static int MaxParallelism
        {
            get
            {
                // This does not depend on range size. CalcBlockSizes uses the doubled count only
                // when the range is larger than the processor count.
                return s_processorCount * 2;
            }
        }
        /// <summary>
        /// NEW ParallelFor method - takes the range of indices and slices it up much more aggressively when required,
        /// preferring we always use all processors in the system. (i.e. batch more)
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="localInit"></param>
        /// <param name="action"></param>
        /// <param name="localFinally"></param>
        public static void For<T>(int start, int end, Func<T> localInit, Func<int, int, T, T> action, Action<T> localFinally)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            int chunkSize, numParChunks;
            CalcBlockSizes(start, end, out chunkSize, out numParChunks);
            // An empty range (start == end) gives chunkSize 0. Returning here means action,
            // localInit and localFinally are never called.
            if (chunkSize == 0)
            {
                return;
            }
            // Parallel.For calls localInit and localFinally once per worker task, not once per
            // chunk. The state returned by action is passed to the next chunk handled by the same
            // task.
            Parallel.For(0, numParChunks, localInit,
            (chunkIndex, loopState, localState) =>
            {
                int beginIndex, endIndex;
                CalcIndexes(chunkIndex, chunkSize, numParChunks, start, end, out beginIndex, out endIndex);
                return action(beginIndex, endIndex, localState);
            },
            localFinally);
        }
        /// <summary>
        /// NEW ParallelFor method - takes the range of indices and slices it up much more aggressively when required,
        /// preferring we always use all processors in the system. (i.e. batch more)
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="action"></param>
        public static void For(int start, int end, Action<int, int> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            int chunkSize, numParChunks;
            CalcBlockSizes(start, end, out chunkSize, out numParChunks);
            if (chunkSize == 0)
            {
                return;
            }
            Parallel.For(0, numParChunks, chunkIndex =>
            {
                int beginIndex, endIndex;
                CalcIndexes(chunkIndex, chunkSize, numParChunks, start, end, out beginIndex, out endIndex);
                action(beginIndex, endIndex);
            });
        }
        // Calculate the begin and end indices for a given chunk index; the last chunk runs to the end of the range.
        private static void CalcIndexes(int ci, int chunkSize, int numParChunks, int start, int end, out int beginIndex, out int endIndex)
        {
            beginIndex = start + ci * chunkSize;
            // The last chunk takes the remainder of count / chunkSize, so it can be almost twice
            // chunkSize long. With 4 processors and range [0, 100): chunkSize is 12, there are 8
            // chunks, and the last one is [84, 100).
            if (ci == numParChunks - 1)
            {
                endIndex = end;
            }
            else
            {
                endIndex = beginIndex + chunkSize;
            }
        }

        // Calculate the done-once per-invocation values for this threads element handler/chunking of work
        private static void CalcBlockSizes(int start, int end, out int chunkSize, out int numParChunks)
        {
            if (end < start)
            {
                throw new ArgumentException("start: " + start + " end: " + end, "end");
            }
            int count = end - start;
            // Only zero reaches this branch, because end < start has already thrown.
            if (count <= 0)
            {
                // Indicates that there are no items and the loop was not invoked.
                chunkSize = 0;
                numParChunks = 1;
                return;
            }

            // Batching defaults to 2 * cpus, and anything less using them all up
            int maxInvocations = count > s_processorCount ? 2 * s_processorCount : s_processorCount;
            maxInvocations = Math.Min(count, maxInvocations);

            // Number of iterations to process per thread, with a base value of 1
            chunkSize = Math.Max(1, count / maxInvocations);

            // Number of parallel chunks
            numParChunks = Math.Max(1, count / chunkSize);
        }
        #region For testing, serializes execution model for unit tests vs modifying ProcessorCount (which is not allowed to mock)
        /// <summary>
        /// Serialized version of ParallelFor above - for use for unit tests that cannot handle threads.
        /// </summary>
        public static void ForSerialized(int start, int end, Action<int, int> action) // For unit testing to serialize execution
        {
            // Runs the whole range as one chunk on the calling thread. There is no null check and
            // no skip for an empty range.
            action(start, end);
        }
        /// <summary>
        /// Serialized version - new version with single processor - for use for unit tests that cannot handle threads.
        /// </summary>
        public static void ForSerialized<T>(int start, int end, Func<T> localInit, Func<int, int, T, T> action, Action<T> localFinally)
        {
            // localInit, action and localFinally are each called exactly once, even for an empty
            // range.
            localFinally(action(start, end, localInit()));
        }


        /// <summary>
        /// Forces the PROCESSOR COUNT, commonly used to force the old system for experimentation when a demand is made
        /// 
        /// Or, from unit tests to force the code to go down certains paths for testing
        /// </summary>
        /// <param name="processorCount"></param>
        public static void TESTForceProcessorCount(int processorCount = -1 /* Default Environment.ProcessorCount sentinel value */)
        {
            // A negative value restores the real processor count.
            if (processorCount < 0) {
                processorCount = Environment.ProcessorCount;
            }
            // This is static and process-wide, so it affects every later For call and
            // MaxParallelism.
            s_processorCount = processorCount;
        }
        #endregion
    }
}
