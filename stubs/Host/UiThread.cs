// Stand-in for the phone's main thread: one thread that runs what the app posts to it, in order,
// and tells when the app is idle (nothing queued, no HTTP request out, no async void command
// unfinished unless it waits for the user).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace CALVIRIX.Host
{
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private int _operations;
        private int _running;
        private long _lastActivity = Stopwatch.GetTimestamp();

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        /// <summary>Exceptions that escaped the app's code: on a phone, each would close the app.</summary>
        public event Action<Exception> Crashed;

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Touch();
            if (!_queue.IsAddingCompleted)
                _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
                d(state);
            else
                Invoke(() => { d(state); return 0; });
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            Touch();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the function on this thread and waits for it; its exception is rethrown.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { result = function(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>
        /// Waits until nothing is queued or running, no HTTP request is out and every async void
        /// command has ended (or the app waits for the user), and all has been quiet a moment.
        /// </summary>
        public void WaitIdle(Func<bool> waitingForUser, TimeSpan timeout)
        {
            var quiet = TimeSpan.FromMilliseconds(40);
            var started = Stopwatch.StartNew();
            while (started.Elapsed < timeout)
            {
                var idle = _queue.Count == 0 && Volatile.Read(ref _running) == 0 && HttpRequests.Out == 0
                    && (Volatile.Read(ref _operations) <= 0 || waitingForUser())
                    && Stopwatch.GetElapsedTime(Math.Max(Volatile.Read(ref _lastActivity), HttpRequests.LastActivity)) >= quiet;
                if (idle)
                    return;
                Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
        }

        private void Touch() => Volatile.Write(ref _lastActivity, Stopwatch.GetTimestamp());

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref _running, 1);
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Crashed?.Invoke(ex);
                }
                finally
                {
                    Volatile.Write(ref _running, 0);
                    Touch();
                }
            }
        }
    }

    /// <summary>Counts the HTTP requests that are out, from HttpClient's diagnostic events.</summary>
    internal static class HttpRequests
    {
        private static int _out;
        private static long _lastActivity;
        private static bool _listening;

        public static int Out => Volatile.Read(ref _out);

        public static long LastActivity => Volatile.Read(ref _lastActivity);

        public static void Listen()
        {
            if (_listening)
                return;
            _listening = true;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), (name, _, _) => true);
            }));
        }

        private static void OnEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref _out);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref _out);
            Volatile.Write(ref _lastActivity, Stopwatch.GetTimestamp());
        }

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;

            public Observer(Action<T> onNext) => _onNext = onNext;

            public void OnCompleted() { }

            public void OnError(Exception error) { }

            public void OnNext(T value) => _onNext(value);
        }
    }
}
