using System;
using Prinonor.Common;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Questionnaire;

namespace AlsaNix.Core.Preparer
{
    /// <summary>
    ///     Parameter information for the Preparing process of a questionnaire.
    /// </summary>
    public class QuestionnairePrepareParameter
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="rawQuestionnaire">Questionnaire</param>
        /// <param name="answers">Answers</param>
        /// <param name="patient">Patient</param>
        public QuestionnairePrepareParameter(RawQuestionnaire rawQuestionnaire,
            RawQuestionnaireAnswers answers, PatientListEntryProjection patient,
            ActiveStaff staff, Action updateAction, Personal personalObject)
        {
            // Every argument is required; NotNull rejects a null one at construction time.
            RawQuestionnaire = rawQuestionnaire.NotNull();
            Answers = answers.NotNull();
            Patient = patient.NotNull();
            Staff = staff.NotNull();
            // Settable because Prepare replaces it with a wrapper that refreshes dependent fields
            // first.
            UpdateAction = updateAction.NotNull();
            PersonalObject = personalObject.NotNull();
        }

        /// <summary>
        ///     Raw Questionnaire.
        /// </summary>
        public RawQuestionnaire RawQuestionnaire { get; }

        /// <summary>
        ///     Raw Answers.
        /// </summary>
        public RawQuestionnaireAnswers Answers { get; }

        /// <summary>
        ///     Accesss to patient.
        /// </summary>
        public PatientListEntryProjection Patient { get; }
        
        /// <summary>
        ///     Current staff who manipulates the questionnaire.
        /// </summary>
        public ActiveStaff Staff { get; }
        
        /// <summary>
        ///     Update view action.
        /// </summary>
        public Action UpdateAction { get; set; }
        
        /// <summary>
        ///     Access to object of personal.
        /// </summary>
        public Personal PersonalObject { get; }
    }
}
