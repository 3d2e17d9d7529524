/*
 * Wraps MvxSafeAsyncCommand in a plain and a parameter-typed form. The only change is the
 * exception handler: when none is passed, exceptions from the executed task go to
 * ErrorLogger.LogError. Concurrent executions stay off unless they are requested.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.MvvmCross.Core.Command;
using AlsaNix.Core.Exceptions;

namespace AlsaNix.Core.Commands
{
	public class TallevioAsyncCommand : MvxSafeAsyncCommand
	{
		public TallevioAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false, Action<Exception> exceptionHandler = null) : 
			base(execute, canExecute,allowConcurrentExecutions , exceptionHandler ?? ErrorLogger.LogError)
		{
		}
	}
	
	public class TallevioAsyncCommand<T> : MvxSafeAsyncCommand<T>
	{
		public TallevioAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false, Action<Exception> exceptionHandler = null) : 
			base(execute, canExecute,allowConcurrentExecutions , exceptionHandler ?? ErrorLogger.LogError)
		{
		}
	}
}
