// Stand-in for the Unity engine (its main-thread SynchronizationContext): continuations of the game's awaits run in the next frame, on the frame loop's thread.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine.StandIn
{
    internal sealed class MainThread : SynchronizationContext
    {
        internal static readonly MainThread Context = new MainThread();
        static readonly ConcurrentQueue<(SendOrPostCallback call, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        static readonly AutoResetEvent posted = new AutoResetEvent(false);
        static int requests, asyncVoids, unanswered;
        static long lastActivity;
        static void Touch() { Interlocked.Exchange(ref lastActivity, Environment.TickCount64); posted.Set(); }

        static MainThread()
        {
            // Counts the web requests on the wire (HttpClient reports each one as an activity).
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = s => s.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> o) => ActivitySamplingResult.PropagationData,
                ActivityStarted = a => { Interlocked.Increment(ref requests); Touch(); },
                ActivityStopped = a => { Interlocked.Decrement(ref requests); Interlocked.Exchange(ref unanswered, 1); Touch(); },
            });
        }

        public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); posted.Set(); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() { Interlocked.Increment(ref asyncVoids); Touch(); }
        public override void OperationCompleted() { Interlocked.Decrement(ref asyncVoids); Touch(); }

        // Before a frame: while a web request of the game is on the wire, wait (in real time, at most 10 s) for its reply,
        // so that the code awaiting it goes on in the next frame, as if the network answered within a frame. Just after a
        // reply, or while an async void method of the game runs, a request may be about to start: wait 100 ms for that.
        internal static void AwaitReplies()
        {
            var sw = Stopwatch.StartNew();
            while (queue.IsEmpty && sw.ElapsedMilliseconds < 10000
                   && (Volatile.Read(ref requests) > 0
                       || Environment.TickCount64 - Interlocked.Read(ref lastActivity) < 100 && (Volatile.Read(ref asyncVoids) > 0 || Volatile.Read(ref unanswered) > 0)))
                posted.WaitOne(10);
        }
        internal static void Run()
        {
            int n = queue.Count;
            if (n > 0) Interlocked.Exchange(ref unanswered, 0);
            while (n-- > 0 && queue.TryDequeue(out var w))
                try { w.call(w.state); } catch (Exception e) { Debug.LogException(e); }
        }

        // Runs an engine call with this context current, so that the awaits of the game's code come back to the frame loop.
        internal static void With(Action a)
        {
            var prev = Current;
            SetSynchronizationContext(Context);
            try { a(); } finally { SetSynchronizationContext(prev); }
        }
    }
}
