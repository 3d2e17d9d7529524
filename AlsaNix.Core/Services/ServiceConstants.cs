/*
 * Relative path segment of the mobile backend API, ending in a slash.
 */
namespace AlsaNix.Core.Services
{
    static class ServiceConstants
    {
        public const string BackendUrlSegment = "ALSANIXMobile/1_0/";
	}
}
