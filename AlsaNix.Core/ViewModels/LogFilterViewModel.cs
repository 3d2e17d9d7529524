/*
 * Edits the severity flags of a LogFilterSelection supplied by the caller. Prepare stores the
 * caller's object, and every Check property reads and writes that object directly, so changes
 * reach the caller at once. Close returns that same object as the navigation result. If no
 * parameter was prepared, InitViewModelAsync substitutes a new selection.
 */
using System.Threading.Tasks;
using Prinonor.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlsaNix.Core.Commands;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
    public class LogFilterViewModel : BaseViewModel, IMvxViewModel<LogFilterSelection, LogFilterSelection>, IMvxViewModelResult<LogFilterSelection>
    {
        private readonly IMvxNavigationService _navigationService;
        private LogFilterSelection _parameter;

        /// <summary>
        /// Result source of the navigation that opened this view; Close completes it, and
        /// ViewDestroy may cancel it.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public LogFilterViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService.NotNull(nameof(navigationService));
        }

        public string CheckTraceText => TextSource.GetText("log_severity_trace");

        /// <summary>
        /// Reads and writes go straight to the shared selection; the getters need _parameter to be
        /// set by Prepare or InitViewModelAsync.
        /// </summary>
        public bool CheckTrace
        {
            get => _parameter.Trace;
            set => _parameter.Trace = value;
        }

        public string CheckDebugText => TextSource.GetText("log_severity_debug");

        public bool CheckDebug
        {
            get => _parameter.Debug;
            set => _parameter.Debug = value;
        }

        public string CheckInfoText => TextSource.GetText("log_severity_info");

        public bool CheckInfo
        {
            get => _parameter.Info;
            set => _parameter.Info = value;
        }

        public string CheckWarningText => TextSource.GetText("log_severity_warning");

        public bool CheckWarning
        {
            get => _parameter.Warning;
            set => _parameter.Warning = value;
        }

        public string CheckErrorText => TextSource.GetText("log_severity_error");

        public bool CheckError
        {
            get => _parameter.Error;
            set => _parameter.Error = value;
        }

        public string CloseCommandText => TextSource.GetText("message_done");

        public IMvxAsyncCommand CloseCommand => new TallevioAsyncCommand(Close);

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancels the pending result when the view is finished without Close, so the awaiting
            // caller does not wait forever; a view that is only recreated keeps it pending.
            if (viewFinishing && CloseCompletionSource?.Task != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
            {
                CloseCompletionSource?.TrySetCanceled();  
            }

            base.ViewDestroy(viewFinishing);
        }

        public void Prepare(LogFilterSelection parameter)
        {
            // Stored without copying, so toggles made here are visible to the caller even before
            // Close.
            _parameter = parameter;
        }

        protected override Task InitViewModelAsync()
        {
            // Keeps a prepared selection and creates a new one only when Prepare gave none.
            _parameter = _parameter ?? new LogFilterSelection();

            return base.InitViewModelAsync();
        }

        private Task Close()
        {
            // Closes with the same instance that the Check properties changed.
            return _navigationService.Close(this, _parameter);
        }
    }
}
