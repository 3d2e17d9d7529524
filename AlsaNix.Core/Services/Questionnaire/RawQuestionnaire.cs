/*
 * Carries loaded questionnaire data between the service and its callers: the list of questions for
 * a form type, and the answers of one form keyed by question id. Answers are looked up by question
 * id, and the whole set can be switched into the editing state before a user changes it.
 */
using System.Collections.Generic;
using System.Linq;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.ViewModels;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class RawQuestionnaire
    {
        public List<Question> Questions { get; }

        public RawQuestionnaire(List<Question> questions)
        {
            Questions = questions;
        }
    }
	
	public class RawQuestionnaireAnswers
    {
        public RawQuestionnaireAnswers(Dictionary<long, Answer> allAnswers)
        {
            AllAnswers = allAnswers;
        }

        /// <summary>
        /// Keys come from Frage_Id, so two answers to the same question make ToDictionary throw an
        /// ArgumentException.
        /// </summary>
        public RawQuestionnaireAnswers(IEnumerable<Answer> allAnswers)
        {
            AllAnswers = allAnswers.ToDictionary(item => item.Frage_Id);
        }

        public Dictionary<long, Answer> AllAnswers { get; }
        
        /// <summary>
        /// Answers already in the editing state are left untouched; every other answer is reset
        /// through ResetForNewAnswer and then marked as editing, so a completed form can be edited
        /// again.
        /// </summary>
        public void PrepareToEdit()
        {
            foreach (var answer in AllAnswers.Values)
            {
                if (answer.Codtr != TransferCode.Questionnaire.Editing)
                {
                    answer.ResetForNewAnswer();
                    answer.Codtr = TransferCode.Questionnaire.Editing;
                }
            }
        }

        /// <summary>
        /// Returns the Answer for the Question with the given id.
        /// </summary>
        /// <returns>The answer, or null if there is none.</returns>
        /// <param name="questionId">Question identifier.</param>
        public Answer AnswerForQuestion(long questionId)
        {
            AllAnswers.TryGetValue(questionId, out var answer);
            return answer;
        }
    }
}
