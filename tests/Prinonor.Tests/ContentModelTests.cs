/*
 * Exercises the content model's task helpers: chained task functions, a list visitor that runs one
 * function per element, stepped progress, and DeferredTask, which delays and merges scheduled
 * runs. Bodies are wrapped in the local Function adapter. Progress is collected through
 * ImmediateProgress callbacks. The DeferredTask checks first wait with TempDatabase.Until for a
 * run to appear. They then wait a further 200 ms so that an unexpected extra run would also be
 * counted before asserting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Xunit;

namespace Prinonor.Tests
{
	public class ContentModelTests
	{
		/// <summary>
		/// Adapts a lambda to TaskFunction; the body receives only the parameter and the progress
		/// sink, so the cancellation token goes unused in these tests.
		/// </summary>
		private class Function<TIn, TOut> : TaskFunction<TIn, TOut>
		{
			private readonly Func<TIn, IProgress<ProgressState>, Task<TOut>> _body;
			public Function(Func<TIn, IProgress<ProgressState>, Task<TOut>> body) => _body = body;
			protected override Task<TOut> Execute(TIn parameter, CancellationToken ct, IProgress<ProgressState> progress) => _body(parameter, progress);
		}

		private class Counter
		{
			/// <summary>
			/// A field rather than a property so Interlocked.Increment can take it by ref while
			/// visitor workers run concurrently.
			/// </summary>
			public int Visits;
		}

		[Fact]
		public async Task TaskChainFeedsResultsOnAndReportsSteps()
		{
			var reports = new List<double>();
			var first = new TaskChain<int, int>(new Function<int, int>((x, progress) =>
			{
				progress.Report(new ProgressState(1, 2));
				return Task.FromResult(x + 1);
			}));
			var chain = first.Add(new Function<int, string>((x, _) => Task.FromResult($"#{x}")));

			Assert.Equal("#2", await chain.Run(1, progress: new ImmediateProgress<ProgressState>(p => reports.Add(p.Progress))));
			// Two steps share the range: 0 at start, the first body's half-way report becomes 0.25
			// (half of the first of two steps), 0.5 when it finishes, 1 when the second does.
			Assert.Equal(new[] { 0, 0.25, 0.5, 1 }, reports);
			// The first chain still runs alone and yields an int, so Add leaves the chain it was
			// called on usable by itself.
			Assert.Equal(2, await first.Run(1));
		}

		[Fact]
		public async Task TaskListVisitorVisitsEveryElementOnce()
		{
			var counters = Enumerable.Range(0, 10).Select(_ => new Counter()).ToList();
			var reports = new ConcurrentQueue<double>();
			var visitor = new TaskListVisitor<List<Counter>, Counter>(list => list, new Function<Counter, Counter>(async (counter, _) =>
			{
				// Forces each body to continue asynchronously, so the three workers actually
				// overlap.
				await Task.Yield();
				Interlocked.Increment(ref counter.Visits);
				return counter;
			}), concurrency: 3);

			// Run hands back the same list it was given, not a copy.
			Assert.Same(counters, await visitor.Run(counters, progress: new ImmediateProgress<ProgressState>(p => reports.Enqueue(p.Progress))));
			Assert.All(counters, c => Assert.Equal(1, c.Visits));
			Assert.Equal(1.0, reports.Last());
		}

		[Fact]
		public async Task TaskListVisitorThrowsWhenEveryWorkerFails()
		{
			var counters = Enumerable.Range(0, 10).Select(_ => new Counter()).ToList();
			var visitor = new TaskListVisitor<List<Counter>, Counter>(list => list, new Function<Counter, Counter>((counter, _) =>
				throw new InvalidOperationException("visit failed")), concurrency: 1);

			// WaitAsync turns a hang into a timeout failure; the assertion expects the body's own
			// exception type and message, not a wrapper.
			var error = await Assert.ThrowsAsync<InvalidOperationException>(() => visitor.Run(counters).WaitAsync(TimeSpan.FromSeconds(5)));
			Assert.Equal("visit failed", error.Message);
		}

		[Fact]
		public void SteppedProgressAllowsOnlyItsSteps()
		{
			var reports = new List<double>();
			var steps = new SteppedProgress(2, new ImmediateProgress<ProgressState>(p => reports.Add(p.Progress)));
			steps.Start();
			steps.Next();
			steps.SubProgress(new ProgressState(1, 2));
			steps.Next();
			// Only two Next calls fit two steps; a third is rejected.
			Assert.Throws<ArgumentException>(() => steps.Next());
			// Start gives 0, the first Next 0.5, half of the second step 0.75, the second Next 1.
			Assert.Equal(new[] { 0, 0.5, 0.75, 1 }, reports);
		}

		[Fact]
		public async Task DeferredTaskCollapsesSchedulesAndCanBeCancelled()
		{
			var runs = 0;
			var deferred = new DeferredTask(_ => Task.FromResult(Interlocked.Increment(ref runs)), TimeSpan.FromMilliseconds(50));
			deferred.Schedule();
			deferred.Schedule();
			deferred.Schedule();
			// Three schedules within the 50 ms delay must produce exactly one run.
			await TempDatabase.Until(() => Task.FromResult(runs > 0));
			await Task.Delay(200);
			Assert.Equal(1, runs);

			deferred.Schedule();
			// Cancel after Schedule drops the pending run, so the count stays at 1.
			deferred.Cancel();
			await Task.Delay(200);
			Assert.Equal(1, runs);
		}

		/// <summary>
		/// Holds posted continuations, as a UI thread does until its current handler returns.
		/// </summary>
		private class HeldContext : SynchronizationContext
		{
			/// <summary>
			/// Continuations collected here run only when the test invokes them.
			/// </summary>
			public readonly List<Action> Posted = new List<Action>();
			public override void Post(SendOrPostCallback d, object state) => Posted.Add(() => d(state));
		}

		[Fact]
		public async Task DeferredTaskCancelledAndScheduledAgainKeepsOneLoop()
		{
			var runs = 0;
			var gate = new TaskCompletionSource<bool>();
			var deferred = new DeferredTask(async _ =>
			{
				Interlocked.Increment(ref runs);
				await gate.Task;
			}, TimeSpan.FromMilliseconds(50));

			var previous = SynchronizationContext.Current;
			var held = new HeldContext();
			// With the held context current, whatever Schedule and Cancel post is queued instead
			// of running, so all three calls happen before any delay loop resumes.
			SynchronizationContext.SetSynchronizationContext(held);
			deferred.Schedule();
			deferred.Cancel();
			deferred.Schedule();
			// The previous context is restored before the queued continuations run, so they do not
			// post back into the held list.
			SynchronizationContext.SetSynchronizationContext(previous);
			held.Posted.ForEach(a => a());
			await TempDatabase.Until(() => Task.FromResult(runs > 0));
			await Task.Delay(200);
			// The first run is still blocked on the gate, so this schedule must not start a second
			// concurrent run; runs stays 1.
			deferred.Schedule();
			await Task.Delay(200);
			Assert.Equal(1, runs);
			// Releases the blocked run so it does not outlive the test.
			gate.SetResult(true);
		}

		[Fact]
		public async Task DeferredTaskRunsOnceMoreWhenScheduledWhileRunning()
		{
			var runs = 0;
			var started = new TaskCompletionSource<bool>();
			var gate = new TaskCompletionSource<bool>();
			var deferred = new DeferredTask(async _ =>
			{
				Interlocked.Increment(ref runs);
				started.TrySetResult(true);
				await gate.Task;
			}, TimeSpan.FromMilliseconds(50));

			// Starts a run at once, without the 50 ms delay.
			deferred.ScheduleInstant();
			await started.Task.WaitAsync(TimeSpan.FromSeconds(5));
			// Both schedules arrive while the run is blocked on the gate and must merge into a
			// single follow-up run, giving 2 runs in total.
			deferred.Schedule();
			deferred.Schedule();
			gate.SetResult(true);
			await TempDatabase.Until(() => Task.FromResult(runs > 1));
			await Task.Delay(200);
			Assert.Equal(2, runs);
		}
	}
}
