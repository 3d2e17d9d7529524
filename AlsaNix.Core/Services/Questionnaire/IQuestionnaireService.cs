/*
 * States of questionnaire forms and a service that lists a patient's forms and the form types,
 * loads questionnaire definitions and answers, creates form stubs and links a contact person. It
 * also saves answers, optionally completing the form, and deletes forms. FormParameter identifies
 * the form in most calls, while DeleteForm uses a patient id and a position instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.ViewModels.Questionnare;

namespace AlsaNix.Core.Services.Questionnaire
{
	public enum FormState
	{
		Pending,
		Unfinished,
		Finished,
		Locked,
	}

	public interface IQuestionnaireService
	{
		Task<SelectableForm[]> LoadForms(long patientId);
		Task<FormType[]> LoadAvailableFormTypes();
		Task<RawQuestionnaire> LoadQuestionnaire(int formTypeId);
		Task<long> GetMaxAnswerId();
		Task CreateFormStub(FormParameter formParameter);
		Task<FormStubProjection> GetFormStub(FormParameter formParameter);
		Task SetContactPersonToForm(FormParameter formParameter, int contactPersonId);

		Task<RawQuestionnaireAnswers> LoadAnswers(FormParameter parameter);

		Task SaveQuestionnaire(List<Answer> answers, FormParameter parameter, DateTime formDateTime, bool doComplete);
		Task DeleteForm(long patientId, int pos);

	}
}
