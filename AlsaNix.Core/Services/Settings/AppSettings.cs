/*
 * Registry of persisted settings, each binding a storage key to a typed default. The settings
 * service reads and writes by key and falls back to the default when nothing is stored or the
 * stored text does not parse.
 */
namespace AlsaNix.Core.Services.Settings
{
    public static class AppSettings
    {
        public static class Log
        {
            public static readonly Setting RetainTimespan = new DoubleSetting("log.retainTimespan.days", 7); 
        }

        public static class Network
        {
            public static readonly Setting Timeout = new DoubleSetting("network.timeout.seconds", 1000);
        }

        public static class Storage
        {
            public static readonly Setting FullSync = new BoolSetting("storage.fullsync", true);
            public static readonly Setting AbklaerungsIdCounter = new LongSetting("storage.abklaerungscounter", 1);
        }

        public static class General
        {
            public static readonly Setting IsFirstAppStart = new BoolSetting("general.firstStart", true);
        }
    }
}
