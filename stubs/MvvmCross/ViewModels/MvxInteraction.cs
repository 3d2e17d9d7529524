// Stand-in for MvvmCross (not available from any registry here): a view-model to view request.
using System;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
	public interface IMvxInteraction<T>
	{
		event EventHandler<MvxValueEventArgs<T>> Requested;
	}

	public class MvxInteraction<T> : IMvxInteraction<T>
	{
		public event EventHandler<MvxValueEventArgs<T>> Requested;

		public void Raise(T request)
			=> Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
	}
}
