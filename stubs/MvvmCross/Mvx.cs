// Stand-in for MvvmCross (not available from any registry here): the static Mvx entry point,
// with the older static helpers that the Android setup still calls. Written from this repo's callers.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
	public static class Mvx
	{
		public static IMvxIoCProvider IoCProvider => MvxIoCProvider.Instance;

		public static T Resolve<T>() where T : class
			=> IoCProvider.Resolve<T>();

		public static void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
			=> IoCProvider.RegisterSingleton(theObject);

		public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
			where TInterface : class
			where TType : class, TInterface
			=> IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TType>();

		public static void CallbackWhenRegistered<T>(Action<T> action) where T : class
			=> IoCProvider.CallbackWhenRegistered(action);
	}
}
