// Stand-in for MvvmCross (not available from any registry here): the application object that the
// platform setup creates and initializes.
namespace MvvmCross.ViewModels
{
	public interface IMvxApplication
	{
		void Initialize();
	}

	public class MvxApplication : IMvxApplication
	{
		public virtual void Initialize()
		{
		}
	}
}
