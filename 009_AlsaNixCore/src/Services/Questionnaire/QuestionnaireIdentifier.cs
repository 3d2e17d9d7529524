using System;
using Prinonor.Common;
using Prinonor.ContentModel;
using Prinonor.ContentModel.Cms;
using Prinonor.ContentModel.CmsExtensions;
using Prinonor.Questionnaire;
using Prinonor.Questionnaire.Mapping;
using Prinonor.Questionnaire.MvvmCross.Items;
using Prinonor.Questionnaire.Validation;
using AlsaNix.Core.Relational;
using AlsaNix.Core.Resources;
using AlsaNix.Core.Services.Questions;

namespace AlsaNix.Core.Services.Questionnaire
{
    /// <summary>
    /// Immutable pair of questionnaire type and id; there are no equality overrides, so two
    /// instances with the same values still compare as different references.
    /// </summary>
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
