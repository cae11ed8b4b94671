using System;
using System.Threading;
using Android.OS;

namespace SYDALIX
{
    /// <summary>
    /// Ends the session when the user has not touched the app for SessionDuration: OnSessionExpired is raised
    /// on the main thread. Each ExtendSession (called on user interaction) starts the count again.
    /// </summary>
    public class SessionManager
    {
        #region Variable declaration

        private static readonly Lazy<SessionManager> instance = new Lazy<SessionManager>(() => new SessionManager());
        private readonly object sync = new object();
        private Timer timer;
        /// <summary>
        /// 20 minutes unless set.
        /// </summary>
        private TimeSpan sessionDuration = TimeSpan.FromMinutes(20);

        #endregion

        public static SessionManager Instance
        {
            get { return instance.Value; }
        }

        private SessionManager()
        {
        }

        /// <summary>
        /// How long the app may stay untouched.
        /// </summary>
        public TimeSpan SessionDuration
        {
            get { return sessionDuration; }
            set
            {
                // A new duration restarts a running count from now. Before the first ExtendSession
                // it is only stored.
                sessionDuration = value;
                lock (sync)
                {
                    if (timer != null)
                    {
                        timer.Change(sessionDuration, Timeout.InfiniteTimeSpan);
                    }
                }
            }
        }

        /// <summary>
        /// Raised when the session has expired.
        /// </summary>
        public EventHandler OnSessionExpired { get; set; }

        /// <summary>
        /// Starts the count of SessionDuration again.
        /// </summary>
        public void ExtendSession()
        {
            lock (sync)
            {
                if (timer == null)
                {
                    // The timer starts at the first ExtendSession, so nothing can expire before
                    // then. With no period it fires once per count.
                    timer = new Timer(SessionExpired, null, sessionDuration, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Change(sessionDuration, Timeout.InfiniteTimeSpan);
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. The handler is read once and posted to the main looper, so
        /// subscribers always run on the main thread.
        /// </summary>
        private void SessionExpired(object state)
        {
            var handler = OnSessionExpired;
            if (handler == null)
            {
                return;
            }
            new Handler(Looper.MainLooper).Post(() => handler(this, EventArgs.Empty));
        }
    }
}
