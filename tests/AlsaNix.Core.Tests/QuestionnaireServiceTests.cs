/*
 * Checks IQuestionnaireService on a logged-in AppFixture with one stored form type. Setup inserts
 * form 5 with questions 101 and 102. NewForm takes that single form type, builds a parameter for
 * patient 1001 at a position derived from maxPos and creates its stub. The stub and new answers
 * draw their ids from the same counter. The tests follow a form from stub through unfinished and
 * completed saves to deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.ViewModels.Questionnare;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class QuestionnaireServiceTests
	{
		const long PatientId = 1001;

		/// <summary>
		/// Logs in and stores form type 5 with its questions 101 and 102.
		/// </summary>
		static async Task<IQuestionnaireService> Setup(AppFixture app)
		{
			var staff = await app.Login();
			await staff.Connection.RunInTransaction(async c =>
			{
				await c.InsertAsync(new Form { Id = 5, Name = "Assessment", Abbreviation = "MDS", Type = 2 });
				await c.InsertAsync(new Question { Id = 101, Version = 1, FormId = 5, QType = QuestionType.ShortFreeText, Area = "A" });
				await c.InsertAsync(new Question { Id = 102, Version = 1, FormId = 5, QType = QuestionType.ShortFreeText, Area = "A" });
			});
			return app.Get<IQuestionnaireService>();
		}

		static async Task<FormParameter> NewForm(IQuestionnaireService service, int maxPos)
		{
			var formType = Assert.Single(await service.LoadAvailableFormTypes());
			// The position follows from maxPos, so with 0 the form is listed at position 1.
			var parameter = new FormParameter().WithPatient(new PatientListEntryProjection { PatientId = (int) PatientId }).WithFormType(formType, maxPos);
			await service.CreateFormStub(parameter);
			return parameter;
		}

		/// <summary>
		/// New answers all carry GeneralAppID as their id and get questions 101, 102 and on in the
		/// order of the values, and saving replaces that id.
		/// </summary>
		static List<Answer> NewAnswers(params string[] values)
			=> values.Select((value, i) => new Answer { Id = Answer.GeneralAppID, Frage_Id = 101 + i, Wert = value }).ToList();

		[Fact]
		public async Task CreateFormStub_ListsAnEditableFormWithTheNextId()
		{
			using var app = new AppFixture();
			var service = await Setup(app);

			var parameter = await NewForm(service, 0);

			var form = Assert.Single(await service.LoadForms(PatientId));
			Assert.Equal((5, "Assessment", "MDS", 2, 1, FormState.Unfinished),
				(form.FormTypeId, form.FormTypeName, form.FormTypeAbbreviation, form.FormTypeType, form.Position, form.State));
			var stub = await service.GetFormStub(parameter);
			// The stub is the form's header answer. It takes id 2 from the counter, which starts
			// at 1, and has no caregiver yet.
			Assert.Equal((2, (int?) null), (stub.Id, stub.ContactPersonId));
			Assert.Equal(2, await service.GetMaxAnswerId());

			// Setting the caregiver updates the existing stub, which reads back with the new id.
			await service.SetContactPersonToForm(parameter, 9);
			Assert.Equal(9, (await service.GetFormStub(parameter)).ContactPersonId);
		}

		[Fact]
		public async Task SaveQuestionnaire_GivesNewAnswersIdsFromTheCounter_AndCompletingFinishesTheForm()
		{
			using var app = new AppFixture();
			var service = await Setup(app);
			var parameter = await NewForm(service, 0);
			var formDate = new DateTime(2024, 3, 5, 10, 0, 0);

			var answers = NewAnswers("Ja", "Nein");
			await service.SaveQuestionnaire(answers, parameter, formDate, doComplete: false);

			// The list now holds three answers: the header with id 2 first, then the two new
			// answers with ids 3 and 4. This leaves the counter at 4.
			Assert.Equal(new long[] { 2, 3, 4 }, answers.Select(a => a.Id));
			Assert.Equal(4, await app.Get<IAppSettingsService>().GetAbklaerungsIdCounter());
			var loaded = await service.LoadAnswers(parameter);
			Assert.Equal("Nein", loaded.AnswerForQuestion(102).Wert);
			// Saving stamps each answer with the form date, Aenid 7 and the form's position.
			Assert.Equal((formDate, 7L, 1), (loaded.AnswerForQuestion(101).Datum.Value, loaded.AnswerForQuestion(101).Aenid.Value, loaded.AnswerForQuestion(101).Pos.Value));

			// Saving the loaded answers again keeps their ids, so the counter does not move, and
			// doComplete finishes the form.
			await service.SaveQuestionnaire(loaded.AllAnswers.Values.ToList(), parameter, formDate, doComplete: true);

			var form = Assert.Single(await service.LoadForms(PatientId));
			Assert.Equal(FormState.Finished, form.State);
			var completed = await service.LoadAnswers(parameter.WithForm(form));
			// Completing sets the code "4" on both answers.
			Assert.Equal(new[] { ("4", 3L), ("4", 4L) }, completed.AllAnswers.Values.OrderBy(a => a.Id).Select(a => (a.Codtr, a.Id)));
			Assert.Equal(4, await service.GetMaxAnswerId());
		}

		[Fact]
		public async Task DeleteForm_RemovesOnlyThatFormWithItsAnswers()
		{
			using var app = new AppFixture();
			var service = await Setup(app);
			var first = await NewForm(service, 0);
			await service.SaveQuestionnaire(NewAnswers("Ja"), first, DateTime.Now, doComplete: false);
			var second = await NewForm(service, 1);

			// Deletion is by patient and position, so the second form at the next position stays.
			await service.DeleteForm(PatientId, first.Position);

			var form = Assert.Single(await service.LoadForms(PatientId));
			Assert.Equal(second.Position, form.Position);
			// The answers saved for the first form are gone with it.
			Assert.Empty((await service.LoadAnswers(first)).AllAnswers);
		}
	}
}
