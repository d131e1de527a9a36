/*
 * Runs an action for each index in a half-open range on one worker per processor; each worker
 * claims the next block of four indices from a shared counter under a lock, and the caller blocks
 * until all workers finish.
 */
using System;

namespace Agilent.SA.Utils
{
    public class ParallelUtils
    {
        public static void For(int fromInclusive, int toExclusive, ForDelegate action)
        {
            int count = Environment.ProcessorCount;

            // Starts four below so the first claimed block begins at fromInclusive: from 10,
            // blocks are 10–13, then 14–17.
            int cnt = fromInclusive - 4;
            ThreadDelegate td = new ThreadDelegate(
                delegate()
                {
                    while (true)
                    {
                        int myCnt;

                        lock (typeof(ParallelUtils))
                        {
                            cnt += 4;
                            myCnt = cnt;
                        }
                        for (int i = myCnt; i < myCnt + 4; i++)
                        {
                            // A block may cross the end: with toExclusive 12, block 10–13 runs
                            // only 10 and 11.
                            if (i >= toExclusive)
                            {
                                return;
                            }
                            action(i);
                        }
                    }
                });
            IAsyncResult[] results = new IAsyncResult[count];

            for (int i = 0; i < count; i++)
            {
                results[i] = td.BeginInvoke(null, null);
            }

            for (int i = 0; i < count; i++)
            {
                td.EndInvoke(results[i]);
            }
        }
    }
}
