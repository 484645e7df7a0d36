// Stand-in for the Android host: the UI thread (Looper) with its dispatcher, timers and synchronization context.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace AndroidHost;

sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    readonly HashSet<Timer> timers = new(); // running timers stay referenced, as the Looper keeps them
    int delayed, asyncOps, running;
    internal Action AfterEach;
    internal Action<Exception> OnError;

    public HostDispatcher()
    {
        thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;
    public IDispatcher GetForCurrentThread() => IsDispatchRequired ? null : this;

    // Nothing queued, running, delayed (also one-shot timers) or awaited in an async void method.
    internal bool IsIdle => queue.Count == 0 && Volatile.Read(ref running) == 0 && Volatile.Read(ref delayed) == 0 && Volatile.Read(ref asyncOps) == 0;

    public bool Dispatch(Action action)
    {
        try { queue.Add(action); return true; }
        catch (InvalidOperationException) { return false; } // stopped
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref delayed);
        Task.Delay(delay).ContinueWith(_ => Dispatch(() => { Interlocked.Decrement(ref delayed); action(); }));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    // Runs work on the UI thread and waits for it (inline when already there).
    public T Invoke<T>(Func<T> work)
    {
        if (!IsDispatchRequired)
            return work();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() => { try { done.SetResult(work()); } catch (Exception e) { done.SetException(e); } });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Stop() => queue.CompleteAdding();

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            Interlocked.Exchange(ref running, 1);
            // An exception from a queued action goes to OnError and the loop continues. On
            // Android, an unhandled exception on the UI thread ends the app.
            try { action(); } catch (Exception e) { OnError?.Invoke(e); }
            try { AfterEach?.Invoke(); } catch (Exception e) { OnError?.Invoke(e); }
            Interlocked.Exchange(ref running, 0);
        }
    }

    sealed class Context(HostDispatcher d) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback cb, object state) => d.Dispatch(() => cb(state));
        public override void Send(SendOrPostCallback cb, object state) => d.Invoke(() => { cb(state); return 0; });
        public override void OperationStarted() => Interlocked.Increment(ref d.asyncOps);
        public override void OperationCompleted() => Interlocked.Decrement(ref d.asyncOps);
        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Timer(HostDispatcher d) : IDispatcherTimer
    {
        System.Threading.Timer timer;
        bool once;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            IsRunning = true;
            lock (d.timers)
                d.timers.Add(this);
            if (once = !IsRepeating)
                Interlocked.Increment(ref d.delayed);
            var period = IsRepeating ? TimeSpan.FromTicks(Math.Max(Interval.Ticks, TimeSpan.TicksPerMillisecond)) : Timeout.InfiniteTimeSpan;
            timer = new System.Threading.Timer(_ => d.Dispatch(Fire), null, Interval, period);
        }

        public void Stop()
        {
            IsRunning = false;
            timer?.Dispose();
            timer = null;
            lock (d.timers)
                d.timers.Remove(this);
            if (once)
                Interlocked.Decrement(ref d.delayed);
            once = false;
        }

        void Fire()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
