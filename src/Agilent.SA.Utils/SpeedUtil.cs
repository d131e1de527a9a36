/*
 * Times one run of an action with a Stopwatch and writes the message plus elapsed milliseconds to
 * Trace.
 */
using System;
using System.Diagnostics;

namespace Agilent.SA.Utils
{
    public static class SpeedUtil
    {
        public static void TraceTime(Action action, string msg)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            action();
            watch.Stop();
            Trace.WriteLine(msg + " " + watch.ElapsedMilliseconds);
        }
    }
}
