namespace AlsaNix.Core.Services.Sync
{
    /// <summary>
    /// Carries no state yet; it exists to satisfy ISyncSettings.
    /// </summary>
    public class SyncSettings : ISyncSettings
    {
        public SyncSettings()
        {
            
        }
    }
}
