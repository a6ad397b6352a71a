/*
 * Stand-in for the Multimedia.Timer component (a multimedia timer): Tick every Period ms, periodic or
 * once, raised through SynchronizingObject when one is set. A tick is skipped while the previous one
 * still waits on the synchronizing object.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Multimedia
{
    public enum TimerMode { OneShot, Periodic }

    public class Timer : Component
    {
        private System.Threading.Timer timer;
        private int pending;

        public Timer(IContainer container)
        {
            container.Add(this);
            Period = 1;
            Resolution = 1;
            Mode = TimerMode.Periodic;
        }

        public event EventHandler Tick;

        public TimerMode Mode { get; set; }

        public int Period { get; set; }

        public int Resolution { get; set; }

        public ISynchronizeInvoke SynchronizingObject { get; set; }

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(OnTimer, null, Period, Mode == TimerMode.Periodic ? Period : Timeout.Infinite);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void OnTimer(object state)
        {
            if (Mode == TimerMode.OneShot)
                Stop();
            if (SynchronizingObject == null || !SynchronizingObject.InvokeRequired)
            {
                RaiseTick();
                return;
            }
            if (Interlocked.Exchange(ref pending, 1) == 1)
                return;
            try
            {
                SynchronizingObject.BeginInvoke((Action)RaiseTick, null);
            }
            catch (InvalidOperationException)
            {
                pending = 0;
            }
        }

        private void RaiseTick()
        {
            pending = 0;
            EventHandler handler = Tick;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }
    }
}
