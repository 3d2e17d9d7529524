/*
 * Stores typed application settings as key/text rows in the main database and deletes old log
 * entries. Each Setting object supplies the key and default and turns stored text back into a
 * value. The service wraps every read and write in its own main-database transaction. Setters
 * start from the setting's default row, overwrite its text, and upsert the row by key. Log cleanup
 * reads the retention setting first and then deletes in a separate transaction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using SqlLogger = Prinonor.Common.Sqlite.Utils.SqlLogger;
using SQLite;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Services.Database;

namespace AlsaNix.Core.Services.Settings
{
    public class AppSettingsService : IAppSettingsService
    {
        private readonly IDatabaseService _databaseService;

        public AppSettingsService(IDatabaseService databaseService)
        {
            _databaseService = databaseService.NotNull(nameof(databaseService));
        }

        public async Task CleanupLogs()
        {
            var now = DateTime.Now;
            var retainTimespan = await LogRetainTimespan().AnyContext();
            // Example: with no stored retention value the default of 7 days applies, so a call at
            // noon removes every entry timestamped before noon a week earlier.
            var dateLimit = now - retainTimespan;

            var result = await _databaseService.RunInMainTransaction(c => CleanupLogsInternal(c, dateLimit)).AnyContext();
            Logger.Info($"Deleted {result} old log messages.");
        }

        private Task<int> CleanupLogsInternal(SQLiteAsyncConnectionExt connection, DateTime dateLimit)
        {
            // Table and column names come from the ORM mapping of the log entry type, so the
            // delete follows any renamed table or column; the cutoff is bound as a parameter and
            // the returned count is the number of deleted rows.
            var info = connection.GetMapping(typeof(SqlLogger.SqlLogEntry));
            var name = info.TableName;
            var cName = info.PropertyToColumnName(nameof(SqlLogger.SqlLogEntry.Timestamp));

            var query = $"delete from {name} where {cName} < ?";
            return connection.ExecuteAsync(query, dateLimit);
        }

        public async Task<TimeSpan> LogRetainTimespan()
        {
            var days = await Read<double>(AppSettings.Log.RetainTimespan).AnyContext(); 
            return TimeSpan.FromDays(days);
        }

        public Task SetLogRetainTimespan(int timespan)
        {
            DbAppSettings setting = AppSettings.Log.RetainTimespan.ToDbAppSettings();
            setting.Value = timespan.ToString();
            return Write(setting);
        }

        /// <summary>
        /// Stored as seconds; the int passed to SetNetworkTimeout is written as that many seconds.
        /// </summary>
        public async Task<TimeSpan> NetworkTimeout()
        {
            var seconds = await Read<double>(AppSettings.Network.Timeout).AnyContext();
            return TimeSpan.FromSeconds(seconds);
        }

        public Task SetNetworkTimeout(int timout)
        {
            DbAppSettings setting = AppSettings.Network.Timeout.ToDbAppSettings();
            setting.Value = timout.ToString();
            return Write(setting);
        }

        public Task<bool> RequireFullSync()
        {
            return Read<bool>(AppSettings.Storage.FullSync);
        }

        public Task SetRequireFullSync(bool requireFullSync)
        {
            var setting = AppSettings.Storage.FullSync.ToDbAppSettings();
            setting.Value = requireFullSync.ToString();
            return Write(setting);
        }

        /// <summary>
        /// InsertOrReplaceAsync replaces any existing row with the same primary key, so repeated
        /// writes for one key leave a single row.
        /// </summary>
        private Task Write(DbAppSettings setting)
        {
            return _databaseService.RunInMainTransaction(async c => await c.InsertOrReplaceAsync(setting).AnyContext());
        }

        /// <summary>
        /// A missing row yields null, which no TryParse accepts, so Get returns the setting's
        /// default; the cast to T unboxes, so T must match the boxed default type, e.g. long for
        /// LongSetting and double for DoubleSetting.
        /// </summary>
        private Task<T> Read<T>(Setting setting)
        {
            return _databaseService.RunInMainTransaction(async c =>
            {
                var value = await c.FindAsync<DbAppSettings>(setting.Key).AnyContext();
                return (T)setting.Get(value?.Value);
            });
        }

        public async Task<long> GetAbklaerungsIdCounter()
        {
            return await Read<long>(AppSettings.Storage.AbklaerungsIdCounter).AnyContext();
        }

        public Task SetLastAbklaerungsCounter(long count)
        {
            var setting = AppSettings.Storage.AbklaerungsIdCounter.ToDbAppSettings(); 
            setting.Value = count.ToString();

            return Write(setting);
        }

        public async Task<bool> IsFirstAppStart()
        {
            return await Read<bool>(AppSettings.General.IsFirstAppStart).AnyContext();
        }

        public Task SetIsFirstAppStart(bool isFirstAppStart)
        {
            var setting = AppSettings.General.IsFirstAppStart.ToDbAppSettings(); 
            setting.Value = isFirstAppStart.ToString();

            return Write(setting);
        }
    }

    public abstract class Setting
    {
        protected Setting(string key, object? defaultValue = null)
        {
            Key = key;
            Default = defaultValue;
        }

        public string Key { get; }
        public object? Default { get;  }

        /// <summary>
        /// Builds a row carrying the default as text; setters overwrite Value before writing, so
        /// the default only remains if a caller writes the row unchanged.
        /// </summary>
        public DbAppSettings ToDbAppSettings()
        {
            return new DbAppSettings
            {
                Key = Key,
                Value = Default.ToString()
            };
        }

        /// <summary>
        /// Turns stored text into a typed value, returning Default when the text is null or does
        /// not parse.
        /// </summary>
        internal abstract object? Get(string? value);
    }

    public class DoubleSetting : Setting
    {
        public DoubleSetting(string key, double defaultValue = 0) : base(key, defaultValue)
        {
        }
        
        internal override object? Get(string value)
        {
            if (double.TryParse(value, out var result))
                return result; 
            return Default;
        }
    }

    public class BoolSetting : Setting
    {
        public BoolSetting(string key, bool defaultValue = true) : base(key, defaultValue)
        {
        }

        internal override object? Get(string value)
        {
            if (bool.TryParse(value, out var result))
                return result; 
            return Default;
        }
        
    }

    public class LongSetting : Setting
    {
        public LongSetting(string key, long defaultValue = 0) : base(key, defaultValue)
        {
        }

        internal override object? Get(string value)
        {
            if (!long.TryParse(value, out var result))
                return Default; 
            return result;
        }
    }
}
