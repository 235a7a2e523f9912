/*
 * A one-shot gate: threads wait until a set number of TrySignal calls have been made, after which
 * the manual-reset event stays set and every later wait returns at once.
 */
namespace App.Runtime
{
    using System;
    using System.Threading;

    public sealed class CountdownGate : IDisposable
    {
        private readonly ManualResetEvent signal = new ManualResetEvent(false);

        private volatile int remaining;

        private volatile bool disposed;
        public CountdownGate(int count)
        {
            this.remaining = count;
        }
        /// <summary>
        /// Returns true once the count has reached zero. With a count of 2, the first call drops it
        /// to 1 and returns false, and the second drops it to 0, sets the event and returns true. A
        /// count of zero or less from the constructor returns true straight away without setting
        /// the event.
        /// </summary>
        public bool TrySignal()
        {
            this.ThrowIfDisposed();
            if (this.remaining <= 0)
            {
                return true;
            }
            if (Interlocked.Decrement(ref this.remaining) <= 0)
            {
                this.signal.Set();
                return true;
            }
            return false;
        }
        public void Wait()
        {
            this.ThrowIfDisposed();
            this.signal.WaitOne();
        }
        public bool Wait(TimeSpan timeout)
        {
            this.ThrowIfDisposed();
            return this.signal.WaitOne(timeout, false);
        }
        public bool Wait(int millisecondsTimeout)
        {
            this.ThrowIfDisposed();
            return this.signal.WaitOne(millisecondsTimeout, false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.signal.Dispose();
                }
                this.disposed = true;
            }
        }
        /// <summary>
        /// Every public member except Dispose checks this first, so any use after Dispose throws
        /// ObjectDisposedException.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(StringTable.GetString(3329));
            }
        }
    }
}
