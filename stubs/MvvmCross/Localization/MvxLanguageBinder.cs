// Stand-in for MvvmCross's localization (not available from any registry here): a binder looks up
// texts for its namespace and type key in the IMvxTextProvider registered in IoC.
namespace MvvmCross.Localization
{
	public interface IMvxTextProvider
	{
		string GetText(string namespaceKey, string typeKey, string name);

		string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
	}

	public interface IMvxLanguageBinder
	{
		string GetText(string entryKey);

		string GetText(string entryKey, params object[] args);
	}

	public class MvxLanguageBinder : IMvxLanguageBinder
	{
		private readonly string _namespaceName;
		private readonly string _typeName;

		public MvxLanguageBinder(string namespaceName = null, string typeName = null)
		{
			_namespaceName = namespaceName;
			_typeName = typeName;
		}

		/// <summary>
		/// Resolved on each use, so a binder made before the setup registers the provider still works.
		/// </summary>
		protected virtual IMvxTextProvider TextProvider
			=> Mvx.IoCProvider.Resolve<IMvxTextProvider>();

		public virtual string GetText(string entryKey)
			=> TextProvider.GetText(_namespaceName, _typeName, entryKey);

		public virtual string GetText(string entryKey, params object[] args)
			=> TextProvider.GetText(_namespaceName, _typeName, entryKey, args);
	}
}
