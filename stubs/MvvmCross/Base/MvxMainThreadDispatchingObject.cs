// Stand-in for MvvmCross (not available from any registry here): main-thread dispatch. The platform
// registers an IMvxMainThreadDispatcher; without one, actions run inline on the calling thread.
using System;

namespace MvvmCross.Base
{
	public interface IMvxMainThreadDispatcher
	{
		bool RequestMainThreadAction(Action action, bool maskExceptions = true);
	}

	public abstract class MvxMainThreadDispatchingObject
	{
		protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
		{
			if (Mvx.IoCProvider.CanResolve<IMvxMainThreadDispatcher>())
			{
				Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(action, maskExceptions);
				return;
			}
			try
			{
				action();
			}
			catch (Exception) when (maskExceptions)
			{
			}
		}
	}
}
