// Stand-in for MvvmCross (not available from any registry here): the IoC container with
// constructor injection and eager or lazy singletons. Written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MvvmCross.IoC
{
	public class MvxIoCProvider : IMvxIoCProvider
	{
		private static readonly object InstanceLock = new object();
		private static MvxIoCProvider _instance;

		private readonly object _lock = new object();
		private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
		private readonly Dictionary<Type, List<Action>> _callbacks = new Dictionary<Type, List<Action>>();

		/// <summary>
		/// The current container; created empty on first use.
		/// </summary>
		public static IMvxIoCProvider Instance
		{
			get
			{
				lock (InstanceLock)
					return _instance ?? (_instance = new MvxIoCProvider());
			}
		}

		/// <summary>
		/// Replaces the current container with an empty one (a new app start, or a test).
		/// </summary>
		public static IMvxIoCProvider Initialize()
		{
			// This stub always swaps in a new empty container, dropping every registration.
			// MvvmCross's Initialize returns the existing container when there is one.
			lock (InstanceLock)
				return _instance = new MvxIoCProvider();
		}

		public bool CanResolve<T>() where T : class
			=> CanResolve(typeof(T));

		public bool CanResolve(Type type)
		{
			lock (_lock)
				return _resolvers.ContainsKey(type);
		}

		public T Resolve<T>() where T : class
			=> (T)Resolve(typeof(T));

		public object Resolve(Type type)
		{
			Func<object> resolver;
			lock (_lock)
			{
				if (!_resolvers.TryGetValue(type, out resolver))
					throw new InvalidOperationException($"Nothing is registered for {type.FullName}");
			}
			return resolver();
		}

		public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
			=> Register(typeof(TInterface), () => theObject);

		public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
		{
			// A failed construction is not remembered, so a later Resolve tries again.
			var gate = new object();
			TInterface instance = null;
			Register(typeof(TInterface), () =>
			{
				lock (gate)
					return instance ?? (instance = theConstructor());
			});
		}

		public T IoCConstruct<T>() where T : class
			=> (T)IoCConstruct(typeof(T));

		public object IoCConstruct(Type type)
		{
			var constructor = type.GetConstructors()
			                      .OrderByDescending(c => c.GetParameters().Length)
			                      .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
			                  ?? throw new InvalidOperationException($"No public constructor of {type.FullName} can be satisfied from the registrations");

			var arguments = constructor.GetParameters()
			                           .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
			                           .ToArray();
			try
			{
				return constructor.Invoke(arguments);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public void CallbackWhenRegistered<T>(Action<T> action) where T : class
		{
			lock (_lock)
			{
				if (!_resolvers.ContainsKey(typeof(T)))
				{
					if (!_callbacks.TryGetValue(typeof(T), out var waiting))
						_callbacks[typeof(T)] = waiting = new List<Action>();
					waiting.Add(() => action(Resolve<T>()));
					return;
				}
			}
			action(Resolve<T>());
		}

		private void Register(Type type, Func<object> resolver)
		{
			List<Action> waiting;
			lock (_lock)
			{
				_resolvers[type] = resolver;
				_callbacks.Remove(type, out waiting);
			}
			waiting?.ForEach(callback => callback());
		}
	}
}
