/*
 * Drives the form list and the questionnaire screen through BackendApp's seeded backend and
 * navigation. OpenForms signs in, syncs and navigates to the form list of patient 20002.
 * NewPflegeassessment then starts form index 0. Field, Choose and Next find items in the
 * questionnaire's view collection by question id and press the pager's next command. The tests use
 * them to move between pages, trigger validation and finish the form, and then check what was
 * saved in the local Answer rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.ViewModels;
using AlsaNix.Core.ViewModels.Questionnare;
using Xunit;

namespace AlsaNix.Core.Tests
{
	/// <summary>
	/// The rules of the form list and the questionnaire screen beside their jobs, which the
	/// view-level tests run. Finishing confirms through AppFixture's popup service, which answers yes.
	/// </summary>
	public class QuestionnaireRuleTests
	{
		/// <summary>
		/// Signs in and shows the form list of the seeded patient 20002, who has caregiver 1.
		/// </summary>
		static async Task<FormSelectionViewModel> OpenForms(BackendApp app)
		{
			await app.SignedInAndSynced();
			var patient = await app.Get<IPatientService>().GetClientProjection(20002);
			await app.Get<IMvxNavigationService>().Navigate<FormSelectionViewModel, FormParameter>(new FormParameter().WithPatient(patient));
			return await app.Shown<FormSelectionViewModel>();
		}

		static async Task<QuestionnaireViewModel> NewPflegeassessment(BackendApp app)
		{
			var forms = await OpenForms(app);
			// Index 0 reaches the questionnaire with no caregiver prompt in between, while index 1
			// in the reopen test asks for one first.
			await forms.NewFormCommand.ExecuteAsync(0);
			return await app.Shown<QuestionnaireViewModel>();
		}

		static T Field<T>(QuestionnaireViewModel questionnaire, long questionId) where T : ITallevioQuestion
			=> questionnaire.QuestionnaireView.Collection.OfType<T>().First(field => field.RawQuestion.Id == questionId);

		static void Choose(QuestionnaireViewModel questionnaire, long questionId, string value)
		{
			var radio = Field<QuestionnaireRadioButton>(questionnaire, questionId);
			radio.SelectedItem.Value = radio.Items.Single(item => item.AnswerValue == value);
		}

		static Task Next(QuestionnaireViewModel questionnaire)
			=> ((IMvxAsyncCommand) questionnaire.QuestionnaireView.Collection.OfType<QuestionnairePager>().Single().NextCommand).ExecuteAsync();

		[Fact]
		public async Task ReopenedForm_KeepsItsChosenCaregiverWithoutAskingAgain()
		{
			using var app = new BackendApp();
			var forms = await OpenForms(app);
			// Not awaited yet, because the command waits for the caregiver choice, which the test
			// makes on the selection screen before awaiting it.
			var opening = forms.NewFormCommand.ExecuteAsync(1);
			var selection = await app.Shown<CaregiverSelectionViewModel>();
			await selection.ItemClickedCommand.ExecuteAsync(selection.Items.Single());
			await opening;

			var listed = (await app.Get<IQuestionnaireService>().LoadForms(20002)).Single();
			// Remembers how many screen events were logged so far, so the next one is the event
			// the reopen causes.
			var shown = app.Presenter.Log.Length;
			var reopening = forms.ItemClickedCommand.ExecuteAsync(new SelectableFormViewModel(listed));
			await app.Presenter.Until(() => app.Presenter.Log.Length > shown);

			// The questionnaire is the first screen shown, with no caregiver selection in between,
			// and the stored caregiver 1 is passed on.
			Assert.Equal("show QuestionnaireViewModel", app.Presenter.Log[shown]);
			await reopening;
			Assert.Equal(1, (await app.Shown<QuestionnaireViewModel>()).Parameter.ContactPersonId);
		}

		[Fact]
		public async Task Next_StaysOnAPageWithErrorsAndScrollsToTheFirstOne()
		{
			using var app = new BackendApp();
			var questionnaire = await NewPflegeassessment(app);
			var scrolledTo = new List<int>();
			questionnaire.OnScrollToIndex.Requested += (sender, e) => scrolledTo.Add(e.Value.QuestionIndex);
			// Only 101 is answered, so 102 on the same page stays empty and fails validation.
			Choose(questionnaire, 101, "2");

			await Next(questionnaire);

			var first = Field<QuestionnaireRadioButton>(questionnaire, 102);
			// Exactly one scroll request is made, to the index of the first failing field.
			Assert.Equal(new[] { questionnaire.QuestionnaireView.IndexOf(first) }, scrolledTo);
			Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", first.Error.Value.Key);
		}

		[Fact]
		public async Task ChangedField_IsSavedAsUnfinishedAfterTheDelayOnly()
		{
			using var app = new BackendApp();
			var questionnaire = await NewPflegeassessment(app);

			Choose(questionnaire, 101, "3");
			// Right after the change nothing is stored yet. The save waits for SaveDelay, and
			// twice that delay is long enough for it to run.
			Assert.DoesNotContain(await app.Local<Answer>(), answer => answer.Frage_Id == 101);
			await Task.Delay(Core.Constants.Questionnaire.SaveDelay * 2);

			var stored = (await app.Local<Answer>()).Single(answer => answer.Frage_Id == 101);
			// An unfinished answer carries the code "2", the patient number and position 1 of the
			// form.
			Assert.Equal(("3", "2", 20002L, 1), (stored.Extension1, stored.Codtr, stored.Patientennummer, stored.Pos));
		}

		[Fact]
		public async Task Finish_SavesTheAnswersOfEveryPageAndTheHeaderAsComplete()
		{
			using var app = new BackendApp();
			var questionnaire = await NewPflegeassessment(app);
			Choose(questionnaire, 101, "1");
			Choose(questionnaire, 102, "4");
			await Next(questionnaire);
			await Next(questionnaire);
			Field<QuestionnaireFloatInput>(questionnaire, 112).Value.Value = "71.5";
			// The third Next finishes the form.
			await Next(questionnaire);

			var stored = await app.Local<Answer>();
			// Every stored answer, the header included, now has the code "4".
			Assert.All(stored, answer => Assert.Equal("4", answer.Codtr));
			Assert.Contains(stored, answer => answer.Frage_Id == 0);
			Assert.Contains(stored, answer => answer.Frage_Id == 112 && answer.Extension1 == "71.5");
		}

		[Fact]
		public async Task FinishedForm_IsReadOnlyAndSavesNothing()
		{
			using var app = new BackendApp();
			var forms = await OpenForms(app);
			await forms.NewFormCommand.ExecuteAsync(0);
			var parameter = (await app.Shown<QuestionnaireViewModel>()).Parameter;
			var service = app.Get<IQuestionnaireService>();
			// Saves the form as complete straight through the service, so reopening it gives a
			// finished form.
			await service.SaveQuestionnaire(new List<Answer> { new Answer { Id = Answer.GeneralAppID, Frage_Id = 101, Wert = "2" } }, parameter, DateTime.Now, true);
			var before = (await app.Local<Answer>()).Select(answer => (answer.Id, answer.Wert, answer.Codtr)).ToList();

			await forms.ItemClickedCommand.ExecuteAsync(new SelectableFormViewModel((await service.LoadForms(20002)).Single()));
			var questionnaire = await app.Shown<QuestionnaireViewModel>();
			var radio = Field<QuestionnaireRadioButton>(questionnaire, 101);
			Assert.False(radio.IsEditable);
			// Changes the read-only field anyway, to show that the change is never saved.
			radio.SelectedItem.Value = radio.Items[0];
			await Next(questionnaire);
			await Next(questionnaire);
			await Task.Delay(Core.Constants.Questionnaire.SaveDelay * 2);

			// The two Next calls close the screen exactly once, and after waiting past the save
			// delay the rows match those from before.
			Assert.Equal(1, app.Presenter.Count("close QuestionnaireViewModel"));
			Assert.Equal(before, (await app.Local<Answer>()).Select(answer => (answer.Id, answer.Wert, answer.Codtr)));
		}
	}
}
