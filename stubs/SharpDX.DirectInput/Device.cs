// Stand-in for SharpDX.DirectInput's devices, with only what GameUtils.Input calls. A device takes
// its input from the Windows Forms control handed to SetCooperativeLevel, and sets the
// notification handle on every change while it is acquired.
using System;
using System.Threading;
using System.Windows.Forms;

namespace SharpDX.DirectInput
{
    public sealed class DirectInput : IDisposable
    {
        public void Dispose()
        {
        }
    }

    [Flags]
    public enum CooperativeLevel
    {
        NonExclusive = 2,
        Background = 8
    }

    public abstract class Device<TState> : IDisposable
    {
        protected readonly object Locker = new object();
        private EventWaitHandle notification;
        private bool acquired;

        protected Device(DirectInput directInput)
        {
        }

        public void SetCooperativeLevel(Control control, CooperativeLevel level)
        {
            Attach(control);
        }

        public void SetNotification(EventWaitHandle handle)
        {
            notification = handle;
        }

        public void Acquire()
        {
            lock (Locker)
                acquired = true;
        }

        public void Unacquire()
        {
            lock (Locker)
                acquired = false;
        }

        public abstract TState GetCurrentState();

        protected abstract void Attach(Control control);

        /// <summary>
        /// Makes a change while acquired; one that changed the state sets the notification.
        /// </summary>
        protected void Change(Func<bool> change)
        {
            lock (Locker)
            {
                if (acquired && change() && notification != null)
                    notification.Set();
            }
        }

        public void Dispose()
        {
            Unacquire();
        }
    }
}
