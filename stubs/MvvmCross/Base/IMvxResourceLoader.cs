// Stand-in for MvvmCross (not available from any registry here): reads the app's content files
// (on Android its assets). The platform registers the implementation.
namespace MvvmCross.Base
{
	public interface IMvxResourceLoader
	{
		bool ResourceExists(string resourcePath);

		string GetTextResource(string resourcePath);
	}
}
