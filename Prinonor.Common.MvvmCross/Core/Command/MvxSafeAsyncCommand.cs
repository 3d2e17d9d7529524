using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using MvvmCross.Base;
using MvvmCross.Commands;

namespace Prinonor.Common.MvvmCross.Core.Command
{
	/// <summary>
	/// Shared part of the safe async commands: runs the task, refuses a second run while one is
	/// active unless concurrent runs are allowed, and hands a failure to the exception handler
	/// instead of throwing it into the UI.
	/// </summary>
	public abstract class MvxSafeAsyncCommandBase : MvxMainThreadDispatchingObject, ICommand
	{
		private readonly bool _allowConcurrentExecutions;
		private readonly Action<Exception> _exceptionHandler;
		private int _runningExecutions;

		protected MvxSafeAsyncCommandBase(bool allowConcurrentExecutions, Action<Exception> exceptionHandler)
		{
			_allowConcurrentExecutions = allowConcurrentExecutions;
			_exceptionHandler = exceptionHandler;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
			=> (_allowConcurrentExecutions || Volatile.Read(ref _runningExecutions) == 0) && CanRun(parameter);

		/// <summary>
		/// Starts the command without waiting for it.
		/// </summary>
		public void Execute(object parameter)
			=> ExecuteSafelyAsync(parameter).FireAndForget();

		protected abstract bool CanRun(object parameter);

		protected abstract Task Run(object parameter);

		/// <summary>
		/// Completes when the run has ended; it does not fault, a failure goes to the exception
		/// handler, or to the Logger when there is none.
		/// </summary>
		protected async Task ExecuteSafelyAsync(object parameter)
		{
			if (!CanRun(parameter))
				return;

			if (_allowConcurrentExecutions)
				Interlocked.Increment(ref _runningExecutions);
			else if (Interlocked.CompareExchange(ref _runningExecutions, 1, 0) != 0)
				return;

			RaiseCanExecuteChanged();
			try
			{
				await Run(parameter).AnyContext();
			}
			catch (Exception e)
			{
				if (_exceptionHandler != null)
					_exceptionHandler(e);
				else
					Logger.Error("Command failed! " + e);
			}
			finally
			{
				Interlocked.Decrement(ref _runningExecutions);
				RaiseCanExecuteChanged();
			}
		}

		private void RaiseCanExecuteChanged()
			=> InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
	}

	/// <summary>
	/// Safe async command without a parameter.
	/// </summary>
	public class MvxSafeAsyncCommand : MvxSafeAsyncCommandBase, IMvxAsyncCommand
	{
		private readonly Func<Task> _execute;
		private readonly Func<bool> _canExecute;

		public MvxSafeAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false, Action<Exception> exceptionHandler = null)
			: base(allowConcurrentExecutions, exceptionHandler)
		{
			_execute = execute.NotNull(nameof(execute));
			_canExecute = canExecute;
		}

		public Task ExecuteAsync(object parameter = null)
			=> ExecuteSafelyAsync(parameter);

		public void Execute()
			=> Execute(null);

		protected override bool CanRun(object parameter)
			=> _canExecute?.Invoke() ?? true;

		protected override Task Run(object parameter)
			=> _execute();
	}

	/// <summary>
	/// Safe async command taking a parameter of type T; a parameter of another type is passed as
	/// default(T).
	/// </summary>
	public class MvxSafeAsyncCommand<T> : MvxSafeAsyncCommandBase, IMvxAsyncCommand<T>
	{
		private readonly Func<T, Task> _execute;
		private readonly Func<T, bool> _canExecute;

		public MvxSafeAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false, Action<Exception> exceptionHandler = null)
			: base(allowConcurrentExecutions, exceptionHandler)
		{
			_execute = execute.NotNull(nameof(execute));
			_canExecute = canExecute;
		}

		public Task ExecuteAsync(T parameter)
			=> ExecuteSafelyAsync(parameter);

		protected override bool CanRun(object parameter)
			=> _canExecute?.Invoke(Cast(parameter)) ?? true;

		protected override Task Run(object parameter)
			=> _execute(Cast(parameter));

		private static T Cast(object parameter)
			=> parameter is T value ? value : default;
	}
}
