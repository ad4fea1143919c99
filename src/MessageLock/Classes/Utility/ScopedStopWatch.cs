/*
 * Times a using block with a caller-supplied Stopwatch and writes the elapsed milliseconds to the
 * debug log when the given switch is enabled.
 */
using System;
using System.Diagnostics;

namespace MessageLock.Classes.Utility
{
    public class ScopedStopWatch : IDisposable
    {		
        private readonly static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ScopedStopWatch));
        private Stopwatch sw = null;
        private string m_phrase = null;
        private BooleanSwitch m_prefSwitch;

        public ScopedStopWatch(Stopwatch sWatch, string phrase, BooleanSwitch prefSwitch)
        {
            sw = sWatch;
            m_phrase = phrase;
            m_prefSwitch = prefSwitch;
            // Reset clears any time the shared Stopwatch already held, so nesting two scopes on
            // the same Stopwatch restarts the outer timing.
            sw.Reset();
            sw.Start();
        }
        public void Dispose()
        {
            sw.Stop();
            var span = sw.ElapsedMilliseconds;
            if(m_prefSwitch.Enabled)
                Log.DebugFormat("{0} took {1} ms.", m_phrase, span);
        }
    }
}
