// Stand-in for MvvmCross (not available from any registry here): event arguments carrying a value.
using System;

namespace MvvmCross.Base
{
	public class MvxValueEventArgs<T> : EventArgs
	{
		public MvxValueEventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}
}
