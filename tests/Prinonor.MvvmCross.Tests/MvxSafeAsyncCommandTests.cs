/*
 * Checks two behaviours of the safe async command. An exception thrown after the first await
 * reaches the exception handler, not the awaiting caller, and leaves the command runnable. While
 * one run is pending, a second call is refused.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.MvvmCross.Core.Command;
using Xunit;

namespace Prinonor.MvvmCross.Tests
{
	public class MvxSafeAsyncCommandTests
	{
		[Fact]
		public async Task FailingTask_GoesToTheExceptionHandler_NotToTheCaller()
		{
			Exception reported = null;
			var command = new MvxSafeAsyncCommand(async () =>
			{
				// Yielding first makes the exception come from the awaited part instead of the
				// synchronous start.
				await Task.Yield();
				throw new InvalidOperationException("failed");
			}, exceptionHandler: e => reported = e);

			await command.ExecuteAsync();

			Assert.Equal("failed", reported?.Message);
			Assert.True(command.CanExecute(null));
		}

		[Fact]
		public async Task SecondRun_IsRefusedWhileTheFirstRuns()
		{
			var gate = new TaskCompletionSource<bool>();
			var runs = 0;
			var command = new MvxSafeAsyncCommand<int>(async n =>
			{
				runs += n;
				await gate.Task;
			});

			var first = command.ExecuteAsync(1);
			Assert.False(command.CanExecute(1));
			// The second call completes without running the body, so runs stays 1 once the first
			// run is released.
			await command.ExecuteAsync(1);
			gate.SetResult(true);
			await first;

			Assert.Equal(1, runs);
		}
	}
}
