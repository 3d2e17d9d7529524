/*
 * Immutable pairing of a questionnaire type with a numeric id; both values are fixed by the
 * constructor and exposed read-only.
 */
using System;
using Prinonor.Common;
using Prinonor.ContentModel;
using Prinonor.Questionnaire;
using Prinonor.Questionnaire.Validation;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class QuestionnaireIdentifier
    {
        public QuestionnaireType Type { get; }
        public int Id { get; }

        public QuestionnaireIdentifier(QuestionnaireType type, int id)
        {
            Type = type;
            Id = id;
        }
    }
}
