using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels.Questionnare;
using Xunit;
using BackendAnswer = AlsaNix.Backend.Answer;

namespace AlsaNix.Forms.Tests
{
	/// <summary>
	/// The rules of the questionnaire screen. Finishing confirms through AppFixture's popup
	/// service, which answers yes.
	/// </summary>
	public class QuestionnaireRuleTests
	{
		static async Task<QuestionnaireViewModel> NewPflegeassessment(FormsFixture app)
		{
			var forms = await FormJobTests.OpenForms(app);
			await forms.NewFormCommand.ExecuteAsync(0);
			return await app.Presenter.Shown<QuestionnaireViewModel>();
		}

		internal static string HeaderText(QuestionnaireViewModel questionnaire)
			=> questionnaire.QuestionnaireView.Collection.OfType<QuestionnaireTextOutput>().First().Text;

		static T Field<T>(QuestionnaireViewModel questionnaire, long questionId) where T : ITallevioQuestion
			=> questionnaire.QuestionnaireView.Collection.OfType<T>().First(field => field.RawQuestion.Id == questionId);

		static void Choose(QuestionnaireViewModel questionnaire, long questionId, string value)
		{
			var radio = Field<QuestionnaireRadioButton>(questionnaire, questionId);
			radio.SelectedItem.Value = radio.Items.Single(item => item.AnswerValue == value);
		}

		static Task Next(QuestionnaireViewModel questionnaire)
			=> ((IMvxAsyncCommand) questionnaire.QuestionnaireView.Collection.OfType<QuestionnairePager>().Single().NextCommand).ExecuteAsync();

		static async Task<List<Answer>> StoredAnswers(FormsFixture app)
		{
			var staff = await app.Get<IStaffService>().GetCurrentUser();
			return await staff.Connection.RunInTransaction(c => c.Table<Answer>().ToListAsync());
		}

		[Fact]
		public async Task Next_StaysOnAPageWithErrorsAndScrollsToTheFirstOne()
		{
			using var app = new FormsFixture();
			var questionnaire = await NewPflegeassessment(app);
			var scrolledTo = new List<int>();
			questionnaire.OnScrollToIndex.Requested += (sender, e) => scrolledTo.Add(e.Value.QuestionIndex);
			Choose(questionnaire, 101, "2");

			await Next(questionnaire);

			var first = Field<QuestionnaireRadioButton>(questionnaire, 102);
			Assert.Equal(new[] { questionnaire.QuestionnaireView.IndexOf(first) }, scrolledTo);
			Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", first.Error.Value.Key);
		}

		[Fact]
		public async Task ChangedField_IsSavedAsUnfinishedAfterTheDelayOnly()
		{
			using var app = new FormsFixture();
			var questionnaire = await NewPflegeassessment(app);

			Choose(questionnaire, 101, "3");
			Assert.DoesNotContain(await StoredAnswers(app), answer => answer.Frage_Id == 101);
			await Task.Delay(Core.Constants.Questionnaire.SaveDelay * 2);

			var stored = (await StoredAnswers(app)).Single(answer => answer.Frage_Id == 101);
			Assert.Equal(("3", "2", 20002L, 1), (stored.Extension1, stored.Codtr, stored.Patientennummer, stored.Pos));
		}

		[Fact]
		public async Task FilledForm_IsSavedCompleteOnFinishAndUploadedByTheNextSync()
		{
			using var app = new FormsFixture();
			var questionnaire = await NewPflegeassessment(app);
			Choose(questionnaire, 101, "1");
			Choose(questionnaire, 102, "4");
			await Next(questionnaire);
			await Next(questionnaire);
			Assert.Empty(app.Presenter.Closed);
			Field<QuestionnaireFloatInput>(questionnaire, 112).Value.Value = "71.5";
			await Next(questionnaire);

			Assert.Equal(new[] { questionnaire }, app.Presenter.Closed);
			var stored = await StoredAnswers(app);
			Assert.All(stored, answer => Assert.Equal("4", answer.Codtr));
			Assert.Contains(stored, answer => answer.Frage_Id == 0);
			Assert.Equal(FormState.Finished, (await app.Get<IQuestionnaireService>().LoadForms(20002)).Single().State);

			await app.Sync();
			var uploaded = app.Server.Store.Table<BackendAnswer>().Where(answer => answer.PatientId == 20002 && answer.Pos == 1).ToDictionary(answer => answer.FrageId);
			Assert.Equal(("1", "4", "71.5"), (uploaded[0].Extension4, uploaded[102].Extension1, uploaded[112].Extension1));
		}

		[Fact]
		public async Task FinishedForm_IsReadOnlyAndSavesNothing()
		{
			using var app = new FormsFixture();
			var forms = await FormJobTests.OpenForms(app);
			await forms.NewFormCommand.ExecuteAsync(0);
			var parameter = (await app.Presenter.Shown<QuestionnaireViewModel>()).Parameter;
			var service = app.Get<IQuestionnaireService>();
			await service.SaveQuestionnaire(new List<Answer> { new Answer { Id = Answer.GeneralAppID, Frage_Id = 101, Wert = "2" } }, parameter, DateTime.Now, true);
			var before = (await StoredAnswers(app)).Select(answer => (answer.Id, answer.Wert, answer.Codtr)).ToList();

			await forms.ItemClickedCommand.ExecuteAsync(new SelectableFormViewModel((await service.LoadForms(20002)).Single()));
			var questionnaire = await app.Presenter.Shown<QuestionnaireViewModel>();
			var radio = Field<QuestionnaireRadioButton>(questionnaire, 101);
			Assert.False(radio.IsEditable);
			radio.SelectedItem.Value = radio.Items[0];
			await Next(questionnaire);
			await Next(questionnaire);
			await Task.Delay(Core.Constants.Questionnaire.SaveDelay * 2);

			Assert.Equal(new[] { questionnaire }, app.Presenter.Closed);
			Assert.Equal(before, (await StoredAnswers(app)).Select(answer => (answer.Id, answer.Wert, answer.Codtr)));
		}

		[Fact]
		public async Task FormOfAnotherType_DoesNotOpenWhenNoCaregiverIsChosen()
		{
			using var app = new FormsFixture();
			var forms = await FormJobTests.OpenForms(app);
			var (opening, selection) = await FormJobTests.NewFormNeedingACaregiver(app, forms);

			selection.ViewDestroy();
			await opening;

			Assert.Equal(0, app.Presenter.Count<QuestionnaireViewModel>());
		}
	}
}
