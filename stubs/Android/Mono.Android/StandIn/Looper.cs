// Part of the phone stand-in (no Android here): the main thread, one thread draining a queue of
// work, like Android's main Looper; its SynchronizationContext posts back to it, so awaits started
// on the main thread continue there.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.StandIn
{
    public sealed class Looper
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private readonly Action<Exception> _onCrash;

        internal Looper(Action<Exception> onCrash)
        {
            _onCrash = onCrash;
            SynchronizationContext = new LooperSynchronizationContext(this);
            _thread = new Thread(Loop) { Name = "main", IsBackground = true };
            _thread.Start();
        }

        public SynchronizationContext SynchronizationContext { get; }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The looper has quit: like a Handler on a dead thread, the message is dropped.
            }
        }

        /// <summary>Runs the action on the main thread and waits for it (inline when already there).</summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null) throw new AggregateException(error);
            }
        }

        internal void Quit() => _queue.CompleteAdding();

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception nobody caught on the main thread ends the app, as on Android.
                    _onCrash(e);
                }
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _looper.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
