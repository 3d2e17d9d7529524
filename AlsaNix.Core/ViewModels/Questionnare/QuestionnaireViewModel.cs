using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.LocalisationResources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Mono;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.ContentModel.Threading;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.View;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Preparer;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Popup;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.Services.Staff;

namespace AlsaNix.Core.ViewModels.Questionnare
{
	/// <summary>
	/// Fills in one form page by page. Each area of the questionnaire is one page, shown below a
	/// header with patient, caregiver and form date and above a pager. Every change is saved after
	/// a short delay; finishing saves the form as complete. Locked and finished forms are shown
	/// read-only and never saved.
	/// </summary>
	public class QuestionnaireViewModel : QuestionnaireParameterBaseViewModel
	{
		#region Private Fields

		private readonly IMvxNavigationService _navigationService;
		private readonly IQuestionnaireService _questionnaireService;
		private readonly IQuestionnairePreparerFactory _preparerFactory;
		private readonly IPatientService _clientService;
		private readonly IStaffService _staffService;
		private readonly ICaregiverService _caregiverService;
		private readonly IPopupService _popupService;

		private readonly MvxInteraction<ScrollToIndexEventArgs> _scrollToIndex = new MvxInteraction<ScrollToIndexEventArgs>();
		private readonly DeferredTask _saveTask;
		private readonly ICommand _backCommand;
		private readonly ICommand _nextCommand;

		private TallevioQuestionnaire _questionnaire;
		private IQuestionnaireEntry[] _header;
		private DateTime _formDate;
		private int _pageIndex;

		#endregion Private Fields

		#region Constructors

		[Preserve]
		public QuestionnaireViewModel(IMvxNavigationService navigationService, IQuestionnaireService questionnaireService, IQuestionnairePreparerFactory preparerFactory,
			IPatientService clientService, IStaffService staffService, ICaregiverService caregiverService, IPopupService popupService)
		{
			_navigationService = navigationService.NotNull(nameof(navigationService));
			_questionnaireService = questionnaireService.NotNull(nameof(questionnaireService));
			_preparerFactory = preparerFactory.NotNull(nameof(preparerFactory));
			_clientService = clientService.NotNull(nameof(clientService));
			_staffService = staffService.NotNull(nameof(staffService));
			_caregiverService = caregiverService.NotNull(nameof(caregiverService));
			_popupService = popupService.NotNull(nameof(popupService));

			// Each field change only reschedules the save, so it runs once the user pauses for
			// SaveDelay.
			_saveTask = new DeferredTask(ct => SaveAnswers(false), Constants.Questionnaire.SaveDelay);
			_backCommand = new MvxCommand(OnBackPressed);
			// One command instance for button and swipe, so a second next is refused while the
			// first one still runs.
			_nextCommand = new TallevioAsyncCommand(Next);
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Created with its collection here, because the view binds the collection once.
		/// </summary>
		public QuestionnaireView QuestionnaireView { get; } = new QuestionnaireView(new MvxBatchObservableCollection<IQuestionnaireEntry>(), null);

		public IMvxInteraction<ScrollToIndexEventArgs> OnScrollToIndex => _scrollToIndex;

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Shows the next page, or finishes the form on the last one. Called by the pager and on a
		/// swipe.
		/// </summary>
		public void OnNextPressed() => _nextCommand.Execute(null);

		/// <summary>
		/// Shows the previous page; on the first page it does nothing.
		/// </summary>
		public void OnBackPressed()
		{
			if (_pageIndex > 0)
			{
				ShowPage(_pageIndex - 1);
			}
		}

		#endregion Public Methods

		#region Protected Methods

		protected override async Task InitViewModelAsync()
		{
			await base.InitViewModelAsync().AnyContext();
			Title = Parameter.FormTypeAbbreviation;

			var rawQuestionnaire = await _questionnaireService.LoadQuestionnaire(Parameter.FormTypeId).AnyContext();
			var answers = await _questionnaireService.LoadAnswers(Parameter).AnyContext();
			var patient = await Parameter.GetClient(_clientService).AnyContext();
			var staff = await _staffService.GetCurrentUser().AnyContext();
			var personal = await _staffService.GetStaffById(staff.StaffId.Value).AnyContext();
			var caregiver = await _caregiverService.GetCaregiver(Parameter.ContactPersonId).AnyContext();

			// The locked code makes every field built from these answers read-only.
			if (Parameter.IsLocked)
			{
				foreach (var answer in answers.AllAnswers.Values)
					answer.Codtr = TransferCode.Questionnaire.Locked;
			}

			// The form keeps the date its answers were saved with; a form without one is dated now.
			_formDate = answers.AllAnswers.Values.Select(answer => answer.Datum).FirstOrDefault(date => date.HasValue) ?? DateTime.Now;

			var version = rawQuestionnaire.Questions.FirstOrDefault()?.Version ?? 0;
			var preparer = _preparerFactory.Get((QuestionnaireType.Mds, version));
			_questionnaire = await preparer.Prepare(new QuestionnairePrepareParameter(rawQuestionnaire, answers, patient, staff, OnFieldChanged, personal)).AnyContext();
			_header = CreateHeader(patient, caregiver);

			Logger.Info($"Form {Parameter.FormTypeId} at position {Parameter.Position} of patient {Parameter.PatientId} opened with {_questionnaire.PageCount} pages, locked: {Parameter.IsLocked}");
			ShowPage(0);
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// The text output shows the headline of its question, so the header lines are put into a
		/// question of their own.
		/// </summary>
		private IQuestionnaireEntry[] CreateHeader(PatientListEntryProjection patient, CaregiverProjection caregiver)
		{
			var lines = new[]
			{
				$"{TextSource.GetText(Text.Questionnaire.Header.Patient)}: {patient.DisplayName}",
				$"{TextSource.GetText(Text.Questionnaire.Header.Caregiver)}: {caregiver.FirstName} {caregiver.LastName}",
				$"{TextSource.GetText(Text.Questionnaire.Header.Date)}: {_formDate.ToString(Constants.TallevioDateTimeFormat)}"
			};

			return new IQuestionnaireEntry[] { new QuestionnaireTextOutput(new Question { Headline = string.Join(Environment.NewLine, lines) }, null) };
		}

		/// <summary>
		/// Shows the page below the header, with back from the second page on and finish instead of
		/// next on the last page.
		/// </summary>
		private void ShowPage(int index)
		{
			_pageIndex = index;
			var page = _questionnaire.Root[index];
			var isLastPage = index == _questionnaire.PageCount - 1;

			var pager = new QuestionnairePager(
				index == 0 ? null : TextSource.GetText(Text.Questionnaire.Pager.Back), _backCommand,
				TextSource.GetText(isLastPage ? Text.Questionnaire.Pager.Finish : Text.Questionnaire.Pager.Next), _nextCommand,
				page);

			QuestionnaireView.Connect(page, _header, new IQuestionnaireEntry[] { pager });
		}

		/// <summary>
		/// A page with errors stays; read-only forms are not validated, since nothing can be
		/// corrected there.
		/// </summary>
		private async Task Next()
		{
			if (!Parameter.IsLocked && !ValidatePage(_questionnaire.Root[_pageIndex]))
				return;

			if (_pageIndex < _questionnaire.PageCount - 1)
			{
				ShowPage(_pageIndex + 1);
				return;
			}

			await Finish().AnyContext();
		}

		/// <summary>
		/// Shows the errors of every field on the page and scrolls to the first one.
		/// </summary>
		private bool ValidatePage(IQuestionnaireEntry page)
		{
			var entries = page.Iterate().ToList();
			foreach (var entry in entries)
				entry.ValidateSelf();

			var firstError = entries.SelectMany(entry => entry.Validate()).FirstOrDefault();
			if (firstError == null)
				return true;

			Logger.Info($"Page {_pageIndex} of form at position {Parameter.Position} has errors");
			_scrollToIndex.Raise(new ScrollToIndexEventArgs { QuestionIndex = QuestionnaireView.IndexOf(firstError.Question) });
			return false;
		}

		/// <summary>
		/// Saves the form as complete once the user confirms, then closes. A read-only form just
		/// closes.
		/// </summary>
		private async Task Finish()
		{
			if (!Parameter.IsLocked)
			{
				var result = await _popupService.Alert(TextSource.GetText(Text.Dialog.Save.Title),
					TextSource.GetText(Text.Dialog.AreYouSureToSave),
					TextSource.GetText(Text.Dialog.Save.Questionnaire),
					TextSource.GetText(Text.Dialog.No)).AnyContext();

				if (result != AlertResult.Yes)
					return;

				// A pending autosave would afterwards store the form as unfinished again.
				_saveTask.Cancel();
				await SaveAnswers(true).AnyContext();
			}

			await _navigationService.Close(this).AnyContext();
		}

		private void OnFieldChanged()
		{
			if (!Parameter.IsLocked)
				_saveTask.Schedule();
		}

		/// <summary>
		/// Saves the answers of every field on all pages; fields that share an answer give one row.
		/// </summary>
		private async Task SaveAnswers(bool doComplete)
		{
			var answers = _questionnaire.Root.Iterate().OfType<ITallevioSaveableQuestion>()
				.Select(question => question.PrepareRawAnswer())
				.Distinct()
				.ToList();

			await _questionnaireService.SaveQuestionnaire(answers, Parameter, _formDate, doComplete).AnyContext();
			Logger.Info($"Saved {answers.Count} answers of form at position {Parameter.Position}, complete: {doComplete}");
		}

		#endregion Private Methods

		/// <summary>
		/// Asks the view to scroll to the entry at QuestionIndex in the QuestionnaireView's collection.
		/// </summary>
		public class ScrollToIndexEventArgs : EventArgs
		{
			public int QuestionIndex { get; set; }
		}
	}
}
