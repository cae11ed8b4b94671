// Stand-in for Android (Mono.Android): the one main-thread message queue with a virtual clock (not an Android type; the Device pumps it).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// The main (UI) thread's queue. Handler, Looper, View.Post, Activity.RunOnUiThread and the activity
    /// lifecycle post here. Time is virtual: <see cref="Now"/> only moves with <see cref="AdvanceTime"/>.
    /// <see cref="RunPending"/> runs every message that is due, including those posted while running.
    /// </summary>
    public static class MainThreadQueue
    {
        private sealed class Message
        {
            public long When;
            public long Sequence;
            public Action Action;
            public object Token;
        }

        private static readonly object Gate = new object();
        private static readonly List<Message> Messages = new List<Message>();
        private static long sequence;
        private static long now;
        private static Thread mainThread;

        /// <summary>Virtual uptime in milliseconds.</summary>
        public static long Now
        {
            get { lock (Gate) { return now; } }
        }

        /// <summary>The thread that pumps the queue (set by the first pump, or explicitly).</summary>
        public static Thread MainThread
        {
            get { return mainThread; }
            set { mainThread = value; }
        }

        public static bool IsMainThread
        {
            get { return mainThread != null && mainThread == Thread.CurrentThread; }
        }

        /// <summary>Raised (on the posting thread) whenever something is posted.</summary>
        public static event EventHandler Posted;

        /// <summary>Unhandled exceptions from messages go here; when nobody listens they are rethrown.</summary>
        public static event EventHandler<ThreadExceptionEventArgs> Error;

        public static void Post(Action action)
        {
            PostAt(action, Now, null);
        }

        public static void Post(Action action, object token)
        {
            PostAt(action, Now, token);
        }

        public static void PostDelayed(Action action, long delayMillis)
        {
            PostAt(action, Now + Math.Max(0, delayMillis), null);
        }

        public static void PostDelayed(Action action, long delayMillis, object token)
        {
            PostAt(action, Now + Math.Max(0, delayMillis), token);
        }

        public static void PostAt(Action action, long uptimeMillis, object token)
        {
            if (action == null)
            {
                return;
            }
            lock (Gate)
            {
                Messages.Add(new Message { When = uptimeMillis, Sequence = ++sequence, Action = action, Token = token });
            }
            Posted?.Invoke(null, EventArgs.Empty);
        }

        public static void Clear()
        {
            lock (Gate)
            {
                Messages.Clear();
            }
        }

        /// <summary>Number of messages waiting, due or not.</summary>
        public static int Count
        {
            get { lock (Gate) { return Messages.Count; } }
        }

        /// <summary>When the next waiting message is due, or null.</summary>
        public static long? NextDue
        {
            get
            {
                lock (Gate)
                {
                    long? next = null;
                    foreach (var m in Messages)
                    {
                        if (next == null || m.When < next)
                        {
                            next = m.When;
                        }
                    }
                    return next;
                }
            }
        }

        /// <summary>Makes the calling thread the main thread and installs the main-queue SynchronizationContext on it.</summary>
        public static void BindToCurrentThread()
        {
            mainThread = Thread.CurrentThread;
            if (!(SynchronizationContext.Current is MainThreadSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
            }
        }

        /// <summary>Runs one due message; false when none is due.</summary>
        public static bool RunOne()
        {
            if (mainThread == null)
            {
                BindToCurrentThread();
            }
            Message next = null;
            lock (Gate)
            {
                foreach (var m in Messages)
                {
                    if (m.When <= now && (next == null || m.When < next.When || (m.When == next.When && m.Sequence < next.Sequence)))
                    {
                        next = m;
                    }
                }
                if (next != null)
                {
                    Messages.Remove(next);
                }
            }
            if (next == null)
            {
                return false;
            }
            try
            {
                next.Action();
            }
            catch (Exception e)
            {
                var handler = Error;
                if (handler == null)
                {
                    throw;
                }
                handler(null, new ThreadExceptionEventArgs(e));
            }
            return true;
        }

        /// <summary>Runs every due message (also those posted while running). Returns how many ran.</summary>
        public static int RunPending(int limit = 100000)
        {
            int ran = 0;
            while (ran < limit && RunOne())
            {
                ran++;
            }
            return ran;
        }

        /// <summary>Moves the virtual clock forward, running messages as they fall due.</summary>
        public static int AdvanceTime(long millis)
        {
            long target;
            lock (Gate)
            {
                target = now + Math.Max(0, millis);
            }
            int ran = RunPending();
            while (true)
            {
                long? next = NextDue;
                if (next == null || next.Value > target)
                {
                    break;
                }
                lock (Gate)
                {
                    if (next.Value > now)
                    {
                        now = next.Value;
                    }
                }
                ran += RunPending();
            }
            lock (Gate)
            {
                if (target > now)
                {
                    now = target;
                }
            }
            return ran;
        }

        /// <summary>Runs the action on the main thread: at once when already there, else posted.</summary>
        public static void RunOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }
    }

    /// <summary>
    /// The UI thread's SynchronizationContext (as Xamarin.Android has): an await on the main thread resumes on the main queue.
    /// Installed on the pumping thread by the first <see cref="MainThreadQueue.RunOne"/>.
    /// </summary>
    public sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            MainThreadQueue.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (MainThreadQueue.IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                MainThreadQueue.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
                if (error != null)
                {
                    throw new System.Reflection.TargetInvocationException(error);
                }
            }
        }
    }
}
