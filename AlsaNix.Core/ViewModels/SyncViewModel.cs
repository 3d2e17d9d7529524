/*
 * Starts a synchronization when its view is created, mirrors the sync's progress, text and errors
 * into bound fields, and uses the State passed in Parameter to decide what happens when the sync
 * ends. Only the sync held in _activeSync has its events attached, and finish messages for any
 * other sync are ignored. On success it hides the spinner and leaves as the State says. On an
 * unauthorized API error it shows the login popup and, after a successful login, starts and tracks
 * a new sync. Cancel stops the active sync and takes the same exit as a finished one.
 */
using Prinonor.Common;
using Prinonor.Common.Extensions;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Exceptions;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.Services.Sync;
using AlsaNix.Core.ViewModels.Base;
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;

namespace AlsaNix.Core.ViewModels
{
    public class SyncViewModel : BaseViewModel, IMvxViewModel<SyncViewModel.Parameter>
    {
        #region Private Fields

        private readonly ISyncService _syncService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IStaffService _staffService;
        /// <summary>
        /// Kept so ViewDestroy can dispose the subscription to sync finish messages.
        /// </summary>
        private readonly MvxSubscriptionToken _onSyncFinished;

        /// <summary>
        /// The sync whose events drive the fields; null once it has finished or been deregistered,
        /// which BackNavigationAllowed reads.
        /// </summary>
        private SyncProgress _activeSync;
        private Parameter _parameter;

        #endregion Private Fields

        #region Public Fields

        public readonly INC<Prinonor.ContentModel.Progress.ProgressState> Progress = new NC<Prinonor.ContentModel.Progress.ProgressState>();
        public readonly INC<double> ProgressPercentage = new NC<double>();
        public readonly INC<string> ProgressText = new NC<string>();
        public readonly INC<string> ErrorText = new NC<string>();
        /// <summary>
        /// Shown only after a sync error.
        /// </summary>
        public readonly INC<bool> CancelButtonVisible = new NC<bool>(false);
        /// <summary>
        /// Visible from the start and hidden only when a sync succeeds; the StayOpen exit reads it.
        /// </summary>
        public readonly INC<bool> SyncSpinnerVisibility = new NC<bool>(true);

        #endregion Public Fields

        #region Constructors

        public SyncViewModel(ISyncService syncService, IMvxNavigationService navigationService, IStaffService staffService, IMvxMessenger messenger)
        {
            _syncService = syncService.NotNull();
            _navigationService = navigationService.NotNull();
            _staffService = staffService.NotNull();

            _onSyncFinished = messenger.Subscribe<SyncFinishedEvent>(OnSyncFinished);
        }

        #endregion Constructors

        #region Public Properties

        public class Parameter
        {
            #region Public Properties

            public State State
            {
                get;
                set;
            }

            #endregion Public Properties
        }

        public string HeaderText => TextSource.GetText("mainsettings_refresh");
        public string CancelText => TextSource.GetText("sync_cancel");

        public enum State
        {
            OnLogin,
            OnLogout,
            StayOpen,
            AutoClose,
        }
        public IMvxAsyncCommand CancelCommand =>
            new TallevioAsyncCommand(CancelSync);

        #endregion Public Properties

        public override void Prepare()
        {
            base.Prepare();

            Title = TextSource.GetText("mainsettings_refresh");
        }

        public void Prepare(Parameter parameter)
        {
            _parameter = parameter;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.Data["State"] = ((int)_parameter.State).ToString();
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            state.Data.TryGetValue("State", out string stateStr);
            // A missing or non-numeric value leaves stateInt at 0, which casts to OnLogin, the
            // first member.
            int.TryParse(stateStr, out int stateInt);

            _parameter = new Parameter
            {
                State = (State)stateInt,
            };

            base.ReloadFromBundle(state);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // Each created view requests its own sync and tracks it.
            var sync = _syncService.RequestSynchronization();

            RegisterForSync(sync);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Drops the finish subscription and the progress handlers so the destroyed view model
            // gets no further updates.
            _onSyncFinished.Dispose();

            DeregisterSync(_activeSync);

            base.ViewDestroy(viewFinishing);
        }

        private void RegisterForSync(SyncProgress sync)
        {
            // Remove old sync from being tracked
            DeregisterSync(_activeSync);

            _activeSync = sync;

            // A sync that has already failed gets no handlers and only a log entry, yet stays
            // stored as active.
            if (sync.Exception == null)
            {
                Progress.Value = sync.Progress; // Initial values
                // A null progress shows 0 percent.
                ProgressPercentage.Value = sync.Progress?.Progress ?? 0;
                ProgressText.Value = sync.ProgressTextKey == null ? string.Empty : TextSource.GetText(sync.ProgressTextKey);

                ErrorText.Value = string.Empty;

                sync.OnProgressChanged += Sync_OnProgressChanged;
                sync.OnProgressTextKeyChanged += Sync_OnProgressTextChanged;
            }
            else
            {
                Prinonor.Common.Debugging.Logger.Error($"Could not register sync! {sync.Exception?.ToString()}");
            }
        }

        private void DeregisterSync(SyncProgress sync)
        {
            if (sync != null)
            {
                sync.OnProgressChanged -= Sync_OnProgressChanged;
                sync.OnProgressTextKeyChanged -= Sync_OnProgressTextChanged;
            }

            // Clears the active sync only when the one passed is that same instance, so dropping
            // an old sync leaves a newer one tracked.
            if (ReferenceEquals(_activeSync, sync))
                _activeSync = null;
        }

        private void OnSyncFinished(SyncFinishedEvent finishedEvent)
        {
            var syncProgress = finishedEvent.Progress;

            // Messages for a sync this view model does not track, such as one replaced after a
            // login, are ignored.
            if (!ReferenceEquals(syncProgress, _activeSync))
            {
                return;
            }

            if (syncProgress.Exception == null)
            {
                SyncSpinnerVisibility.Value = false;
                NavigateAfterFinish().FireAndForget();
            }
            else
            {
                OnSyncError(finishedEvent).FireAndForget();
            }

            // Runs right after the tasks are started, without waiting for them; the finished sync
            // stops being tracked either way.
            DeregisterSync(syncProgress);
        }

        private async Task OnSyncError(SyncFinishedEvent finishedEvent)
        {
            var exception = finishedEvent.Progress.Exception;

            ErrorText.Value = TextSource.GetText(ErrorLogger.GetErrorKey(exception));
            CancelButtonVisible.Value = true;

            // Any error other than an ApiException with a 401 Unauthorized response is logged; a
            // 401 opens the login popup instead.
            if (!(exception is Prinonor.Common.Net.Http.ApiException ae) || ae.Response.StatusCode != HttpStatusCode.Unauthorized)
            {
                Prinonor.Common.Debugging.Logger.Error("Synchronization unsuccessful! " + exception?.ToString());
            }
            else if (await _navigationService.Navigate<StaffLoginPopupViewModel, StaffLoginPopupViewModel.Result>().AnyContext() == StaffLoginPopupViewModel.Result.LoggedIn)
            {
                // A new sync is requested only after a successful login; closing the popup any
                // other way leaves the error and the Cancel button shown.
                var newSync = _syncService.RequestSynchronization();

                RegisterForSync(newSync);
            }
        }

        private void Sync_OnProgressChanged(Prinonor.ContentModel.Progress.ProgressState progress)
        {
            Progress.Value = progress;
            ProgressPercentage.Value = progress.Progress;
        }

        private void Sync_OnProgressTextChanged(string textKey)
        {
            ProgressText.Value = textKey == null ? string.Empty : TextSource.GetText(textKey);
        }

        private async Task NavigateAfterFinish()
        {
            // OnLogin goes to the main screen, OnLogout logs the staff member out and returns to
            // login, and AutoClose just closes.
            switch (_parameter.State)
            {
                case State.OnLogin:
                    await _navigationService.Close(this).AnyContext();
                    await _navigationService.Navigate<MainViewModel>().AnyContext();
                    break;
                case State.OnLogout:
                    await _staffService.Logout().AnyContext();
                    await _navigationService.Close(this).AnyContext();
                    await _navigationService.Navigate<LoginViewModel>().AnyContext();
                    break;
                case State.AutoClose:
                    await _navigationService.Close(this).AnyContext();
                    break;
                case State.StayOpen:
                    // Stays open once a sync has finished and hidden the spinner; Cancel closes it
                    // before that.
                    if (SyncSpinnerVisibility.Value)
                        await _navigationService.Close(this).AnyContext();
                    break;
                default:
                    // A state outside the four members, for example 7 restored from a bundle,
                    // throws.
                    throw new InvalidEnumArgumentException("State", (int)_parameter.State, typeof(State));
            }
        }

        private Task CancelSync()
        {
            // With no active sync nothing is cancelled, but the exit below still runs; under
            // OnLogout that still logs the staff member out.
            _activeSync?.Cancel();

            return NavigateAfterFinish();
        }
        public bool BackNavigationAllowed()
        {
            // Back is allowed only for StayOpen and AutoClose, and only when no sync is tracked;
            // for example, AutoClose during a running sync returns false.
            return (_parameter.State == State.StayOpen || _parameter.State == State.AutoClose) && _activeSync == null;
        }
    }
}
