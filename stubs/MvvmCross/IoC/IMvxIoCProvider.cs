// Stand-in for MvvmCross (not available from any registry here): the IoC container interface.
using System;

namespace MvvmCross.IoC
{
	public interface IMvxIoCProvider
	{
		bool CanResolve<T>() where T : class;

		bool CanResolve(Type type);

		T Resolve<T>() where T : class;

		object Resolve(Type type);

		/// <summary>
		/// Every Resolve returns this instance.
		/// </summary>
		void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

		/// <summary>
		/// The constructor runs on the first Resolve; later calls return that instance.
		/// </summary>
		void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

		T IoCConstruct<T>() where T : class;

		/// <summary>
		/// Builds the type through its public constructor with the most parameters that the
		/// registrations (or the parameters' defaults) can satisfy.
		/// </summary>
		object IoCConstruct(Type type);

		/// <summary>
		/// Runs the action with the resolved instance at once if T is registered, otherwise as soon
		/// as it is.
		/// </summary>
		void CallbackWhenRegistered<T>(Action<T> action) where T : class;
	}
}
