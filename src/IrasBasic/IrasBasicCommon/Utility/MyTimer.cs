/*
 * Wraps System.Timers.Timer so that Start always replaces the timer, and Interval and AutoReset
 * are read only at Start; later changes need another Start. Start, Stop and event raising share
 * one lock, so a tick that arrives after Stop finds no timer and is dropped.
 */
using System;
using System.Timers;

namespace IrasBasic.IrasBasicCommon.Utility
{
    public class MyTimer : IDisposable
    {
        private Timer timer;
        private object locker;

        public MyTimer()
        {
            locker = new object();
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Dispose();
            }
            // Dispose does not take the lock or clear the field.
            GC.SuppressFinalize(this);
        }

        public double Interval { get; set; }

        public bool AutoReset { get; set; }

        public void Start()
        {
            lock (locker)
            {
                // Stop clears the field, so the following check always creates a fresh timer.
                Stop();
                if (timer == null)
                {
                    timer = new Timer();
                    timer.Elapsed += Timer_Elapsed;
                    timer.AutoReset = AutoReset;
                    // Interval must be positive before Start, because the Timer setter throws for
                    // zero or less, and zero is the default.
                    timer.Interval = Interval;
                }
                timer.Start();
            }
        }

        public void Stop()
        {
            lock (locker)
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public event EventHandler Elapsed;

        /// <summary>
        /// The handler runs while the lock is held. A Start or Stop from another thread waits until
        /// the handler finishes; the same thread can re-enter because the lock is reentrant.
        /// </summary>
        protected void OnElapsed(object sender, EventArgs e)
        {
            lock (locker)
            {
                if (timer != null)
                {
                    var handler = Elapsed;
                    if (handler == null)
                    {
                        return;
                    }
                    handler(sender, e);
                }
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            OnElapsed(this, EventArgs.Empty);
        }
    }
}
