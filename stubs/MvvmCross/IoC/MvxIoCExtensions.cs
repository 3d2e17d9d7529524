// Stand-in for MvvmCross (not available from any registry here): the registration helpers on the
// IoC provider that App.Initialize uses.
namespace MvvmCross.IoC
{
	public static class MvxIoCExtensions
	{
		/// <summary>
		/// Constructs TType now and registers that instance.
		/// </summary>
		public static void ConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
			where TInterface : class
			where TType : class, TInterface
			=> ioc.RegisterSingleton<TInterface>(ioc.IoCConstruct<TType>());

		/// <summary>
		/// Constructs TType on the first Resolve of TInterface.
		/// </summary>
		public static void LazyConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
			where TInterface : class
			where TType : class, TInterface
			=> ioc.RegisterSingleton<TInterface>(() => ioc.IoCConstruct<TType>());
	}
}
