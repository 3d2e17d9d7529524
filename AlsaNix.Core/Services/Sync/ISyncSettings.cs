namespace AlsaNix.Core.Services.Sync
{
	/// <summary>
	/// Settings handed to every sync run through SyncParameter.
	/// </summary>
	public interface ISyncSettings
	{
	}
}
