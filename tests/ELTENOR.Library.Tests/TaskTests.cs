/*
 * Checks the task helpers. TaskQueue batches keyed requests under shared completions, and
 * TaskRepeater runs loops that stop on a cancellation token. The behaviour proxies delay an inner
 * behaviour, limit its concurrency and stop it after repeated errors. Each test drives a type
 * through a timed or gated sequence and counts the runs.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Library.Behaviours;
using Xunit;

namespace ELTENOR.Library.Tests
{
    public class TaskTests
    {
        [Fact]
        public void TaskQueue_SharesCompletionUntilExtracted()
        {
            // Keys added before AddImmediate share one task, and a repeated key returns false with
            // that same task. AddImmediate closes the batch, so "c" starts a new one.
            var queue = new TaskQueue<string, object>();
            Assert.True(queue.Add("a", out var taskA));
            Assert.False(queue.Add("a", out var again));
            Assert.True(queue.Add("b", out var taskB));
            Assert.Same(taskA, again);
            Assert.Same(taskA, taskB);
            Assert.True(queue.AddImmediate());
            Assert.True(queue.Add("c", out var taskC));
            Assert.NotSame(taskA, taskC);

            // Extract hands out batches oldest first, together with their keys; on an empty queue
            // the completion source is null.
            var first = queue.Extract();
            Assert.Equal(new[] { "a", "b" }, first.Item1);
            Assert.Same(taskA, first.Item2.Task);
            var second = queue.Extract();
            Assert.Equal(new[] { "c" }, second.Item1);
            Assert.Same(taskC, second.Item2.Task);
            Assert.Null(queue.Extract().Item2);
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public async Task TaskRepeater_RunsUntilCancelled()
        {
            int count = 0;
            using (var cancel = new CancellationTokenSource())
            using (var signal = new AutoResetEvent(false))
            {
                var explicitRuns = 0;
                // Both loops end when cancel fires, and awaiting WhenAll must finish without
                // throwing.
                var task = TaskRepeater.Interval(TimeSpan.FromMilliseconds(10), () => Interlocked.Increment(ref count), cancel.Token, true);
                var manual = TaskRepeater.Manual(isEvent => { if (isEvent) Interlocked.Increment(ref explicitRuns); }, cancel.Token, signal);
                // A single Set must give exactly one run with isEvent true.
                signal.Set();
                await Task.Delay(100);
                cancel.Cancel();
                await Task.WhenAll(task, manual);
                Assert.True(count > 2);
                Assert.Equal(1, explicitRuns);
            }
        }

        [Fact]
        public async Task Behaviours_DelayLimitAndStopOnErrors()
        {
            var watch = Stopwatch.StartNew();
            await new DelayedBehaviourProxy(50, new TaskFuncBehaviour(() => Task.CompletedTask)).BehaviourAsync();
            // 45 rather than 50 leaves room for timer granularity.
            Assert.True(watch.ElapsedMilliseconds >= 45);

            var gate = new TaskCompletionSource<bool>();
            int runs = 0;
            var limited = new ConcurrentLimitBehaviourProxy(1, new TaskFuncBehaviour(() => { runs++; return gate.Task; }));
            var running = limited.BehaviourAsync();
            // While the first call waits on gate, a second call returns without running the inner
            // behaviour, so runs stays 1.
            await limited.BehaviourAsync();
            Assert.Equal(1, runs);
            gate.SetResult(true);
            await running;
            await limited.BehaviourAsync();
            Assert.Equal(2, runs);

            int calls = 0;
            var failing = new ErrorLimitBehaviourProxy(2, new FuncBehaviour<int>(() => { calls++; throw new InvalidOperationException(); }));
            await Assert.ThrowsAsync<InvalidOperationException>(failing.BehaviourAsync);
            await Assert.ThrowsAsync<InvalidOperationException>(failing.BehaviourAsync);
            // After two failures the third call is skipped: it does not throw, and calls stays at
            // 2 until ResetErrorCount.
            await failing.BehaviourAsync();
            Assert.Equal(2, calls);
            failing.ResetErrorCount();
            await Assert.ThrowsAsync<InvalidOperationException>(failing.BehaviourAsync);
            Assert.Equal(3, calls);
        }
    }
}
