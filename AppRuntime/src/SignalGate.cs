/*
 * Something that is opened and closed on request and reports when it is. EnsureOpen asks once: not
 * while open or while an open is under way. IsOpen is set by the subclass (from any thread) when
 * the open or close has happened, and raises Opened or Closed.
 */
using System;

namespace App.Runtime
{
    internal abstract class SignalGate
    {
        private readonly object syncRoot = new object();
        private bool isOpen;
        private bool opening;

        public event EventHandler Opened;

        public event EventHandler Closed;

        public bool IsOpen
        {
            get { return isOpen; }
            protected set
            {
                lock (syncRoot)
                {
                    opening = false;
                    if (isOpen == value)
                    {
                        return;
                    }
                    isOpen = value;
                }
                Diagnostics.Raise(value ? Opened : Closed, this, EventArgs.Empty);
            }
        }

        protected abstract void RequestOpen();

        /// <summary>Must not block: it may be called from inside the gate's own events.</summary>
        protected abstract void RequestClose();

        public void EnsureOpen()
        {
            lock (syncRoot)
            {
                if (isOpen || opening)
                {
                    return;
                }
                opening = true;
            }
            try
            {
                RequestOpen();
            }
            catch
            {
                opening = false;
                throw;
            }
        }

        public void EnsureClosed()
        {
            RequestClose();
        }
    }
}
