/*
 * Event contract for signalling that loaded text resources have been reloaded.
 */
namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public delegate void ResourcesChangedEventHandler(object sender);

    public interface IResourcesChanged
    {
        event ResourcesChangedEventHandler ResourcesChanged;
    }
}
