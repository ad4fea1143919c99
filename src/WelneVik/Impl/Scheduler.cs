/*
 * Checks the service inbox in the background: once at start when CheckForNewMsgsOnStart is set, then every
 * CheckForNewMsgsEveryMinutes minutes when CheckForNewMsgsEvery is set. A tick is skipped while a
 * synchronization is still running, so only one run happens at a time.
 */
using System;
using System.Threading;
using log4net;
using MessageLock;

namespace WelneVik.Impl
{
    public class Scheduler
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Scheduler));
        private static readonly Scheduler instance = new Scheduler();
        private Timer _timer;

        public static Scheduler Instance
        {
            get { return instance; }
        }

        public void InitializeScheduler()
        {
            try
            {
                Settings settings = Connect.CurrentInstance.Settings;
                int period = settings.CheckForNewMsgsEvery ? Math.Max(settings.CheckForNewMsgsEveryMinutes, 1) * 60000 : Timeout.Infinite;
                int due = settings.CheckForNewMsgsOnStart ? 0 : period;
                _timer = new Timer(Check, null, due, period);
            }
            catch (Exception ex)
            {
                throw new SchedulerInitializationException("Scheduler could not be initialized.", ex);
            }
        }

        public void Uninitialize()
        {
            if (_timer != null)
                _timer.Dispose();
            _timer = null;
        }

        private void Check(object state)
        {
            if (InboxLogic.Instance.SynchInProgress)
                return;
            Log.Debug("Scheduled check for new messages.");
            InboxLogic.Instance.SynchronizeInbox(null);
        }
    }
}
