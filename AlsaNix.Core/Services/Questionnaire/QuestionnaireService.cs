/*
 * Loads and saves questionnaire forms for a patient through the current staff user's database
 * connection. Each public method first fetches that user from the staff service, then runs a query
 * object or direct table access inside RunInTransaction. A form starts as a header Answer created
 * by CreateFormStub. SaveQuestionnaire later looks up that header, saves it along with the filled
 * answers, and gives unsaved answers new ids. Both paths draw ids from one counter kept by the app
 * settings service, so it is read before ids are assigned and written back once the rows are
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Utils.Batch;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Services.Questionnaire.Queries;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels.Questionnare;
using SQLite;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class QuestionnaireService : IQuestionnaireService
    {
        private readonly IStaffService _staffService;
        private readonly IAppSettingsService _appSettingsService;

        public QuestionnaireService(IStaffService staffService, IAppSettingsService appSettingsService)
        {
	        _staffService = staffService.NotNull();
	        _appSettingsService = appSettingsService.NotNull();
        }

        public async Task<SelectableForm[]> LoadForms(long patientId)
        {
	        var user = await _staffService.GetCurrentUser().AnyContext();

	        return await user.Connection.RunInTransaction(async c =>
	        {
		        var query = new FetchFormsQuery(patientId);
				return await query.Execute(c);
	        }).AnyContext();
        }

        /// <summary>
        /// Reads every row of the network Form table and projects each one onto a FormType with the
        /// same name, abbreviation, type and id.
        /// </summary>
        public async Task<FormType[]> LoadAvailableFormTypes()
        {
	        var user = await _staffService.GetCurrentUser().AnyContext();
	        
	        return await user.Connection.RunInTransaction(async c =>
	        {
		        var forms = await c.GetAllAsync<Models.Network.Form>();

		        return forms.Select(el => new FormType
		        {
			        Name = el.Name,
			        Abbreviation = el.Abbreviation,
			        Type = el.Type,
			        Id = el.Id
		        }).ToArray();
	        }).AnyContext();
        }

        /// <summary>
        /// The question list fetched inside the transaction is wrapped in a RawQuestionnaire once
        /// the transaction completes.
        /// </summary>
        public async Task<RawQuestionnaire> LoadQuestionnaire(int formTypeId)
        {
            var user = await _staffService.GetCurrentUser().AnyContext();
            return new RawQuestionnaire(await user.Connection.RunInTransaction(c =>
            {
                var query = new QuestionnaireFetchQuery(formTypeId);
                return query.Execute(c);
            }).AnyContext());
        }

        public async Task<long> GetMaxAnswerId()
        {
            var user = await _staffService.GetCurrentUser().AnyContext();
            return await user.Connection.RunInTransaction(c =>
            {
                var query = new GetMaxAnswersIdQuery();
                return query.Execute(c);
            }).AnyContext();
        }

        public async Task CreateFormStub(FormParameter formParameter)
        {
	        var user = await _staffService.GetCurrentUser().AnyContext();
            
	        // The stub takes the next id after the stored counter; for example, a counter of 41
	        // gives the stub id 42, and 42 is saved back afterwards.
	        var idCounter = (await _appSettingsService.GetAbklaerungsIdCounter().AnyContext()) + 1;

			await user.Connection.RunInTransaction(async c =>
			{
                var created = DateTime.Now;
                await c.InsertAsync(new Answer
		        {
			        Id = idCounter,
			        Frage_Id = Constants.Questionnaire.StubQuestionId,
			        Erdat = created,
			        Aendat = created,
			        Assessment = Constants.Questionnaire.AssessmentIdForFirstAssessment,
			        Patientennummer = formParameter.PatientId,
			        Extension4 = formParameter.FormTypeId.ToString(),
			        Datum = created,
                    Codtr = TransferCode.Questionnaire.Editing,
			        Pos = formParameter.Position,
			        Version = 1
		        });
            }).AnyContext();
			// The counter is stored only after the insert transaction has finished, so an insert
			// that throws leaves it unchanged.
			await _appSettingsService.SetLastAbklaerungsCounter(idCounter).AnyContext();
        }

        public async Task<Models.Database.Projections.FormStubProjection> GetFormStub(FormParameter formParameter)
        {
	        var user = await _staffService.GetCurrentUser().AnyContext();
	        return await user.Connection.RunInTransaction(async c =>
	        {
		        var query = new GetFormStubQuery(formParameter.Position, formParameter.PatientId,
					formParameter.FormTypeId);
		        return await query.Execute(c);
	        }).AnyContext();
        }

        public async Task SetContactPersonToForm(FormParameter formParameter, int contactPersonId)
        {
	        var user = await _staffService.GetCurrentUser().AnyContext();
	        
	        await user.Connection.RunInTransaction(async c =>
	        {
		        var query = new SetContactPersonQuery(contactPersonId, formParameter.Position, formParameter.FormTypeId,
			        formParameter.PatientId);

		        await query.Execute(c);
	        }).AnyContext();
        }

        public async Task<RawQuestionnaireAnswers> LoadAnswers(FormParameter parameter)
        {
            var user = await _staffService.GetCurrentUser().AnyContext();
            return await user.Connection.RunInTransaction(async c =>
            {
                var query = new QuestionnaireFetchAnswersQuery(parameter.FormTypeId, parameter.Position, parameter.PatientId, parameter.IsLocked);
                return await query.Execute(c);
            }).AnyContext();
        }

        public async Task SaveQuestionnaire(
			List<Answer> answers,
			FormParameter parameter,
			DateTime formDateTime,
			bool doComplete)
        {
            var user = await _staffService.GetCurrentUser().AnyContext();

            var formTypeIdString = parameter.FormTypeId.ToString();
            // The header is found by the stub question id together with position, patient and form
            // type; the form type is compared as a string because CreateFormStub stores it in
            // Extension4 through ToString.
            var headerAnswer = await user.Connection.RunInTransaction(c => c.GetAsync<Answer>(a => a.Frage_Id == Constants.Questionnaire.StubQuestionId && a.Pos == parameter.Position && a.Patientennummer == parameter.PatientId && a.Extension4 == formTypeIdString)).AnyContext();
            // Putting the header at the front of the caller's list means it is stamped and written
            // along with the answers; this also changes the list that was passed in.
            answers.Insert(0, headerAnswer);
            var now = DateTime.Now;
            foreach (var answer in answers)
            {
                PrepareAnswerForSaving(answer, user, parameter, now, formDateTime, doComplete);
            }

            await user.Connection.RunInTransaction(c =>
			{
				return SaveQuestionnaireInternal(c, answers);
			}).AnyContext();
        }

        public async Task DeleteForm(long patientId, int pos)
        {
	        var user = await _staffService.GetCurrentUser().AnyContext();

	        // Because the query matches only patient and position, every answer at that position
	        // is removed, including the header row.
	        await user.Connection.RunInTransaction(c =>
	        {
		        var query = new DeleteFormQuery(pos, patientId);
		        return query.Execute(c);
	        }).AnyContext();
        }

        /// <summary>
        /// Stamps one answer with timestamps, transfer code, assessment, patient, editing staff
        /// member and position before it is written, then validates it.
        /// </summary>
        private static void PrepareAnswerForSaving(Answer answer, ActiveStaff staff, FormParameter parameter, DateTime now, DateTime formDateTime, bool doComplete)
        {
			answer.Datum = now;
	        answer.Aendat = now;

	        // The creation date is set only when absent, so answers that have been saved before
	        // keep their original creation time.
	        if (!answer.Erdat.HasValue)
	        {
		        answer.Erdat = now;
	        }

	        // Datum ends as the form's own date, replacing the save time assigned to it above.
	        answer.Datum = formDateTime;
            // Completing the form marks every answer as ready to sync; otherwise every answer
            // stays in the editing state.
            answer.Codtr = doComplete ? TransferCode.Questionnaire.CompleteAndReadyToSync : TransferCode.Questionnaire.Editing;
	        answer.Assessment = Constants.Questionnaire.AssessmentIdForFirstAssessment;
	        answer.Patientennummer = parameter.PatientId;
	        answer.Aenid = staff.StaffId;
	        answer.Pos = parameter.Position;
	        ValidateAnswer(answer);
        }

        private static void ValidateAnswer(Answer answer)
        {
	        SimpleContracts.Requires(answer.Assessment.HasValue, "No Assessment set on answer!");
	        SimpleContracts.Requires(answer.Patientennummer != 0L, "No Patient set on answer!");
	        SimpleContracts.Requires(answer.Aenid != 0, "No StaffId set on answer!");
        }
        
        /// <summary>
        /// Answers whose Id equals Answer.GeneralAppID have never been stored, so each receives the
        /// next counter value and goes through a plain insert. All others are written with
        /// insert-or-replace against their existing id. For example, with a counter of 42 and two
        /// new answers, they get ids 43 and 44, and 44 is saved.
        /// </summary>
        private async Task SaveQuestionnaireInternal(SQLiteAsyncConnectionExt c, IReadOnlyCollection<Answer> allAnswers)
        {
            var type = QuestionnaireTableMapping.GetQuestionnaireAnswersDatabaseType();
            var inserter = new SqlStreamedInsert<Answer>(c, InsertType.Insert, type);
            var insertOrReplacer = new SqlStreamedInsert<Answer>(c, InsertType.InsertOrReplace, type);

            var idCounter = await _appSettingsService.GetAbklaerungsIdCounter().AnyContext();
            foreach (var answer in allAnswers)
            {
                if (answer.Id == Answer.GeneralAppID)
                {
                    answer.Id = ++idCounter;

                    await inserter.Push(answer).AnyContext();
                    continue;
                }
                
                await insertOrReplacer.Push(answer).AnyContext();
            }

            // Both streamed inserters are flushed after the loop so that rows still held by Push
            // are written inside this transaction, before the counter is updated.
            await inserter.Flush().AnyContext();
            await insertOrReplacer.Flush().AnyContext();
            
            await _appSettingsService.SetLastAbklaerungsCounter(idCounter).AnyContext();
        }
    }
}
