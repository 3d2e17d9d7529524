// Stand-in for MvvmCross (not available from any registry here): INotifyPropertyChanged base whose
// events are raised on the main thread.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
	public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Stores the value and raises PropertyChanged; an equal value changes nothing.
		/// </summary>
		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
				return false;

			storage = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		public void RaisePropertyChanged([CallerMemberName] string whichProperty = null)
			=> InvokeOnMainThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty)));
	}
}
