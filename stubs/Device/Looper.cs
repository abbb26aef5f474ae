// Part of the stand-in phone (no real counterpart): the phone's UI thread, a single-threaded
// SynchronizationContext that can tell when the app's work has settled.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace TravelGuideDevice;

sealed class Looper : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
    readonly Stopwatch clock = Stopwatch.StartNew();
    readonly Thread thread;
    int pending, operations;
    long lastActivity;
    public Action<Exception> OnError;   // what the app left unhandled on the UI thread
    public Action AfterEach;            // the platform's bookkeeping after each work item

    public Looper() { thread = new Thread(Run) { IsBackground = true, Name = "phone main thread" }; thread.Start(); }

    long IdleMs => clock.ElapsedMilliseconds - Interlocked.Read(ref lastActivity);

    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref pending);
        Interlocked.Exchange(ref lastActivity, clock.ElapsedMilliseconds);
        try { queue.Add((d, state)); } catch (InvalidOperationException) { Interlocked.Decrement(ref pending); }  // the phone is off
    }

    public override void Send(SendOrPostCallback d, object state) => Invoke<object>(() => { d(state); return null; });
    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs f on the UI thread and waits for it; its exception is rethrown here.</summary>
    public T Invoke<T>(Func<T> f)
    {
        if (Thread.CurrentThread == thread) return f();
        T result = default; Exception error = null;
        using (var done = new ManualResetEventSlim())
        {
            Post(_ => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            if (queue.IsAddingCompleted) throw new InvalidOperationException("the phone is off");
            done.Wait();
        }
        if (error != null) throw new InvalidOperationException(error.Message, error);
        return result;
    }

    /// <summary>Waits until nothing is queued, no async-void operation is outstanding (unless the app
    /// waits on the user) and the thread has been quiet for quietMs; false on timeout.</summary>
    public bool WaitSettled(Func<bool> waitingForUser, int quietMs = 100, int timeoutMs = 15000)
    {
        for (var start = clock.ElapsedMilliseconds; clock.ElapsedMilliseconds - start < timeoutMs; Thread.Sleep(5))
            if (Volatile.Read(ref pending) == 0 && IdleMs >= quietMs && (Volatile.Read(ref operations) <= 0 || waitingForUser())) return true;
        return false;
    }

    public void Stop() => queue.CompleteAdding();

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in queue.GetConsumingEnumerable())
        {
            try { callback(state); AfterEach?.Invoke(); }
            catch (Exception e) { OnError?.Invoke(e); }
            finally { Interlocked.Exchange(ref lastActivity, clock.ElapsedMilliseconds); Interlocked.Decrement(ref pending); }
        }
    }
}
