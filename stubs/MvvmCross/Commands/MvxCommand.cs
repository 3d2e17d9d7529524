// Stand-in for MvvmCross (not available from any registry here): the command contracts and the
// synchronous command.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
	public interface IMvxCommand : ICommand
	{
		void Execute();
	}

	public interface IMvxAsyncCommand : IMvxCommand
	{
		Task ExecuteAsync(object parameter = null);
	}

	public interface IMvxAsyncCommand<in T> : ICommand
	{
		Task ExecuteAsync(T parameter);
	}

	public class MvxCommand : IMvxCommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		public MvxCommand(Action execute, Func<bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		/// <summary>
		/// This stub never raises CanExecuteChanged and has no RaiseCanExecuteChanged, unlike
		/// MvvmCross, whose commands raise it through that method.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
			=> _canExecute?.Invoke() ?? true;

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_execute();
		}

		public void Execute()
			=> Execute(null);
	}
}
