/*
 * Resolves the connection's table mappings for Question and Answer, the entity types behind
 * questionnaire definitions and filled answers. The static helpers name those two types in one
 * place, which lets the service use the Answer type for its streamed inserts without creating a
 * mapping object.
 */
using System;
using Prinonor.Common;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using SQLite;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class QuestionnaireTableMapping
    {
        /// <summary>
        /// Mapping for the Questionnaire.
        /// </summary>
        public TableMapping Mapping { get; }

        /// <summary>
        /// Mapping for the FilledQuestions.
        /// </summary>
        public TableMapping FilledMapping { get; }

        /// <summary>
        /// Both mappings are resolved once at construction from the given connection, so they
        /// reflect that connection's mapping of each type.
        /// </summary>
        public QuestionnaireTableMapping(SQLiteAsyncConnectionExt c)
        {
			Mapping = c.GetMapping(GetQuestionnaireDatabaseType());
			FilledMapping = c.GetMapping(GetQuestionnaireAnswersDatabaseType());
        }

        public static Type GetQuestionnaireDatabaseType()
        {
            return typeof(Question);
        }

        public static Type GetQuestionnaireAnswersDatabaseType()
        {
            return typeof(Answer);
        }

        /// <summary>
        /// Factory that simply forwards to the constructor.
        /// </summary>
        public static QuestionnaireTableMapping GetMapping(SQLiteAsyncConnectionExt c)
        {
            return new QuestionnaireTableMapping(c);
        }
    }
}
