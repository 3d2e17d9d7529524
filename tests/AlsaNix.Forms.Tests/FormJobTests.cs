using System;
using System.Linq;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.ViewModels;
using AlsaNix.Core.ViewModels.Questionnare;
using Xunit;

namespace AlsaNix.Forms.Tests
{
	/// <summary>
	/// One test a form job, through its view model, signed in against the backend replacement.
	/// </summary>
	public class FormJobTests
	{
		/// <summary>
		/// Signs in and shows the form list of the seeded patient 20002, who has caregiver 1.
		/// </summary>
		internal static async Task<FormSelectionViewModel> OpenForms(FormsFixture app, int patientId = 20002)
		{
			await app.SignIn();
			var patient = await app.Get<IPatientService>().GetClientProjection(patientId);
			return await app.Open<FormSelectionViewModel, FormParameter>(new FormParameter().WithPatient(patient));
		}

		/// <summary>
		/// Starts a new form of the type at the index and returns the caregiver selection it shows.
		/// </summary>
		internal static async Task<(Task Opening, CaregiverSelectionViewModel Selection)> NewFormNeedingACaregiver(FormsFixture app, FormSelectionViewModel forms)
		{
			var opening = forms.NewFormCommand.ExecuteAsync(1);
			return (opening, await app.Presenter.Shown<CaregiverSelectionViewModel>());
		}

		/// <summary>
		/// The list hides behind the opened form and shows again, which reloads it.
		/// </summary>
		static async Task ReturnTo(FormSelectionViewModel forms, int formCount)
		{
			forms.ViewDisappeared();
			forms.ViewAppearing();
			for (var i = 0; i < 100 && forms.Items.Count != formCount; i++)
				await Task.Delay(20);
		}

		[Fact]
		public async Task PatientSearch_FindsByNameWithoutUmlautsAndOpensThePatientsForms()
		{
			using var app = new FormsFixture();
			await app.SignIn();
			var patients = await app.Open<PatientSelectionViewModel>();
			Assert.Equal(5, patients.Items.Count);

			patients.SearchText.Value = "jager";
			for (var i = 0; i < 100 && patients.Items.Count != 1; i++)
				await Task.Delay(20);

			var found = Assert.Single(patients.Items);
			await patients.ItemClickCommand.ExecuteAsync(found);
			var forms = await app.Presenter.Shown<FormSelectionViewModel>();
			Assert.Equal("Jäger, Karl (20003)", forms.Title);
			Assert.Equal(new[] { "Pflegeassessment", "Angehörigenassessment" }, forms.Forms);
		}

		[Fact]
		public async Task NewForms_OfEachTypeOpenTheQuestionnaireAndAreListed()
		{
			using var app = new FormsFixture();
			var forms = await OpenForms(app);

			await forms.NewFormCommand.ExecuteAsync(0);
			var first = await app.Presenter.Shown<QuestionnaireViewModel>();
			Assert.Equal(("PA", 1, 0), (first.Title, first.Parameter.Position, first.Parameter.ContactPersonId));
			Assert.Equal(0, app.Presenter.Count<CaregiverSelectionViewModel>());
			await ReturnTo(forms, 1);

			var (opening, selection) = await NewFormNeedingACaregiver(app, forms);
			await selection.ItemClickedCommand.ExecuteAsync(selection.Items.Single());
			await opening;
			Assert.Equal(2, app.Presenter.Count<QuestionnaireViewModel>());

			await ReturnTo(forms, 2);
			Assert.Equal(new[] { ("Pflegeassessment (PA) 1", FormState.Unfinished), ("Angehörigenassessment (AA) 2", FormState.Unfinished) },
				forms.Items.Select(item => (item.DisplayName, item.State)));
		}

		[Fact]
		public async Task ChosenCaregiver_IsKeptForTheFormAndShownInItsHeader()
		{
			using var app = new FormsFixture();
			var forms = await OpenForms(app);

			var (opening, selection) = await NewFormNeedingACaregiver(app, forms);
			await selection.ItemClickedCommand.ExecuteAsync(selection.Items.Single());
			await opening;
			Assert.Equal(1, (await app.Presenter.Shown<QuestionnaireViewModel>()).Parameter.ContactPersonId);

			var listed = (await app.Get<IQuestionnaireService>().LoadForms(20002)).Single();
			await forms.ItemClickedCommand.ExecuteAsync(new SelectableFormViewModel(listed));
			var reopened = await app.Presenter.Shown<QuestionnaireViewModel>();
			Assert.Equal(1, app.Presenter.Count<CaregiverSelectionViewModel>());
			Assert.Equal(1, reopened.Parameter.ContactPersonId);
			Assert.Contains("Bezugsperson: Größ Peter", QuestionnaireRuleTests.HeaderText(reopened));
		}

		[Fact]
		public async Task NewCaregiver_CanBeSavedOnlyWhenEveryFieldIsFilledAndIsListed()
		{
			using var app = new FormsFixture();
			var forms = await OpenForms(app);
			var (_, selection) = await NewFormNeedingACaregiver(app, forms);
			CaregiverCreateViewModel dialog = null;
			selection.DialogInteraction.Requested += (sender, e) => dialog = e.Value;

			var creating = selection.NewContactPersonCommand.ExecuteAsync();
			Assert.NotNull(dialog);
			dialog.FirstName = "Eva";
			dialog.LastName = "Größ";
			dialog.BirthDate = new DateTime(1970, 4, 2);
			dialog.CivilState = "ledig";
			dialog.Relationship = "Tochter";
			dialog.Cohabitant = "nein";
			Assert.False(dialog.CanSave);
			dialog.Profession = "Lehrerin";
			Assert.True(dialog.CanSave);

			await dialog.ConfirmationCommand.ExecuteAsync();
			await creating;

			Assert.Equal(2, selection.Items.Count);
			var stored = await app.Get<ICaregiverService>().GetCaregiver(selection.Items.Max(item => item.Id));
			Assert.Equal((20002L, "02.4.1970"), (stored.PatientId, stored.BirthDate));
		}
	}
}
