/*
 * Shows the newest log rows stored in the main database, filtered by the severities selected in
 * _logFilter. UpdateContent builds the query from the table mapping of SqlLogEntry and replaces
 * Items with the wrapped rows. The filter object is passed to LogFilterViewModel for editing, and
 * the list is reloaded after that navigation returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Collection;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.Common;
using Prinonor.Common.Sqlite.Database;
using SqlLogger = Prinonor.Common.Sqlite.Utils.SqlLogger;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SQLite;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Log;
using AlsaNix.Core.Services.Database;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
    public class LogDisplayViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IDatabaseService _databaseService;
        /// <summary>
        /// Info, Warning and Error are on by default, while Trace and Debug stay off. The same
        /// instance is handed to the filter view, which edits it in place.
        /// </summary>
        private readonly LogFilterSelection _logFilter = new LogFilterSelection { Info = true, Warning = true, Error = true};

        public readonly MvxBatchObservableCollection<ColorfullSqlLogEntry> Items = new MvxBatchObservableCollection<ColorfullSqlLogEntry>();

        public LogDisplayViewModel(IMvxNavigationService navigationService, IDatabaseService databaseService)
        {
            _navigationService = navigationService.NotNull(nameof(navigationService));
            _databaseService = databaseService.NotNull(nameof(databaseService));
        }

        public IMvxAsyncCommand OpenFilterViewCommand => new TallevioAsyncCommand(OpenFilterView);

        protected override async Task InitViewModelAsync()
        {
            await base.InitViewModelAsync().AnyContext();

            Title = TextSource.GetText("log_title");

            await UpdateContent().AnyContext();
        }

        private async Task UpdateContent()
        {
            var mainConnection  = await _databaseService.MainConnection().AnyContext();
            var mapping         = mainConnection.GetMapping<SqlLogger.SqlLogEntry>();
            // Table and column names come from the SQLite mapping rather than literals. The IN
            // list holds only integers built by GetSqlSevertyFilter, and at most 1000 rows are
            // returned, newest first.
            var logEntries = await mainConnection.QueryAsync<SqlLogger.SqlLogEntry>(
                $@"
select * from {mapping.TableName}
where {mapping.PropertyToColumnName("Severity")} in ({GetSqlSevertyFilter()})
order by {mapping.PropertyToColumnName("Timestamp")} desc
limit 1000").AnyContext();

            Items.ReplaceWith(ColorfullSqlLogEntry.From(logEntries));
            
            // Logs the count of raw rows returned by the query.
            Logger.Trace($"Showing {logEntries.Count} Items in LogDisplay");
        }

        private string GetSqlSevertyFilter()
        {
            var list = new List<Severity>();
            if (_logFilter.Trace) list.Add(Severity.Trace);
            if (_logFilter.Debug) list.Add(Severity.Debug);
            if (_logFilter.Info) list.Add(Severity.Info);
            if (_logFilter.Warning) list.Add(Severity.Warning);
            if (_logFilter.Error) list.Add(Severity.Error);

            // Each enabled flag adds the integer value of its severity, so three enabled flags
            // give three comma-separated numbers; with no flag set the result is an empty string.
            return string.Join(",", list.Select(s => ((int)s).ToString()));
        }

        private async Task OpenFilterView()
        {
            // The returned selection is ignored; the reload below depends on the filter view
            // having changed _logFilter itself.
            await _navigationService.Navigate<LogFilterViewModel,LogFilterSelection, LogFilterSelection>(_logFilter).AnyContext();

            await this.UpdateContent().AnyContext();
        }
    }
}
