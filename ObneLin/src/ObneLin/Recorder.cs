using System;
using System.Diagnostics;

namespace ObneLin
{
    /// <summary>
    /// The clock of a recording, which the debug text shows; it stays stopped until a recording
    /// runs.
    /// </summary>
    public static class Recorder
    {
        static Stopwatch clock = new Stopwatch();

        public static bool IsStopped
        {
            get { return !clock.IsRunning; }
        }

        public static TimeSpan GetTime()
        {
            return clock.Elapsed;
        }
    }
}
