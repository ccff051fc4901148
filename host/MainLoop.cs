// The phone's main (UI) thread for the host: one thread that runs queued work in order. It is
// MAUI's dispatcher (IDispatcher, handed out by IDispatcherProvider) and the thread's
// SynchronizationContext, so awaits in the app come back to it as they do on a phone.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PelveTra.Host;

/// <summary>A single main thread pumping a queue of work items.</summary>
public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> queue = new();
    private readonly Thread thread;
    private long lastWork = Environment.TickCount64;
    private volatile bool running;
    private volatile bool dirty;

    public MainLoop()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "main" };
    }

    #region PROPERTIES

    /// <summary>Gets each exception that escapes a work item (a crash on a phone).</summary>
    public Action<Exception> Crashed { get; set; }

    /// <summary>Called on the main thread once work has run and the queue then stayed empty for <see cref="Settle"/>.</summary>
    public Action Settled { get; set; }

    public TimeSpan Settle { get; set; } = TimeSpan.FromMilliseconds(300);

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool IsIdle => queue.Count == 0 && !running && Environment.TickCount64 - Interlocked.Read(ref lastWork) >= Settle.TotalMilliseconds;

    #endregion

    #region METHODS

    public void Start() => thread.Start();

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    /// <summary>
    /// Every thread gets the main thread's dispatcher, as a phone's single UI thread serves them all.
    /// </summary>
    public IDispatcher GetForCurrentThread() => this;

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs a function on the main thread and waits for its result.</summary>
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired) return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    /// <summary>Waits until the queue has settled, or until the time is up.</summary>
    public void WaitIdle(TimeSpan max)
    {
        var end = Environment.TickCount64 + (long)max.TotalMilliseconds;
        while (!IsIdle && Environment.TickCount64 < end) Thread.Sleep(20);
    }

    private void Run()
    {
        SetSynchronizationContext(this);
        while (true)
        {
            if (queue.TryTake(out var action, 50))
            {
                running = true;
                try { action(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                Interlocked.Exchange(ref lastWork, Environment.TickCount64);
                running = false;
                dirty = true;
            }
            else if (dirty && IsIdle)
            {
                dirty = false;
                try { Settled?.Invoke(); }
                catch (Exception e) { Crashed?.Invoke(e); }
            }
        }
    }

    #endregion

    /// <summary>A dispatcher timer whose ticks are queued on the main thread.</summary>
    private sealed class LoopTimer(MainLoop loop) : IDispatcherTimer
    {
        private Timer timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            timer = new Timer(_ => loop.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
