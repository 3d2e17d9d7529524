/*
 * Holds a float question whose text Value is parsed into ParsedValue by the base class. Every
 * immediate change of ParsedValue calls the update action, and a separate Warning validates
 * ParsedValue against the supplied warning validators. Error validators on the text depend on the
 * question's content type and on whether it is obligatory. PrepareRawAnswer saves the raw text,
 * not the parsed number.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using IValueValidator = Prinonor.Questionnaire.MvvmCross.Fields.IValueValidator<float?>;
using Instance = Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireFloatInput : FloatParsingQuestion, ITallevioSaveableQuestion
    {
        private readonly Action _updateAction;
        /// <summary>
        /// Shows soft warnings computed from the parsed number; it is separate from the error
        /// validators that are added to Value.
        /// </summary>
        public readonly ValidationNc<float?> Warning;

        public class Blueprint : TallevioQuestionBlueprint<string, float?>
        {
            internal override BaseMvxQuestion<string> BuildInternal(Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireFloatInput(RawQuestion, RawAnswer, Source, UpdateAction,
                    ParsedWarningValidators, parent);
            }
        }

        public QuestionnaireFloatInput(
            Question rawQuestion,
            Answer rawAnswer,
            AnswerSource answerSource,
            Action updateAction,
            List<IValueValidator> warningValidators,
            Instance.IQuestionnaireEntry parent) : base(
            parent,
            "questionnaire_validation_novalue",
            answerSource.Get(rawAnswer))
        {
            // Throws right away when no answer source is given, instead of failing later on save.
            Source = answerSource.NotNull();

            RawQuestion = rawQuestion;
            RawAnswer = rawAnswer;
            _updateAction = updateAction;

            ParsedValue.ImmediateChanged += ParsedValue_Changed;

            // Validated once here, so a loaded answer has its warning state before any edit.
            Warning = new ValidationNc<float?>(ParsedValue, warningValidators);
            Warning.Validate();

            AddValidators();
        }

        public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;

        /// <summary>
        /// Float content gets the float definition check, which rejects empty input only when the
        /// question is obligatory. Any other content type gets only the mandatory check when
        /// obligatory, and no check otherwise.
        /// </summary>
        private void AddValidators()
        {
            switch (RawQuestion.GetContentType())
            {
                case ContentType.Float:
                {
                    if (RawQuestion.Obligatory)
                    {
                        var validator = new FloatDefinitionValidator("questionnaire_general_FloatFieldContainsInvalidCharError",
                                "questionnaire_general_FloatFieldTooLongError") {IsEmptyValueValid = false};
                        Value.AddValidator(validator);

                    }
                    else
                    {
                        var validator = new FloatDefinitionValidator("questionnaire_general_FloatFieldContainsInvalidCharError",
                            "questionnaire_general_FloatFieldTooLongError") {IsEmptyValueValid = true};
                        Value.AddValidator(validator);
                    }
                }
                    break;
                default:
                {
                    if (RawQuestion.Obligatory)
                    {
                        Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Fires on changes of ParsedValue, not of the text, so the update action follows the
        /// parsed number.
        /// </summary>
        void ParsedValue_Changed(object sender, EventArgs e)
        {
            _updateAction();
        }

        public AnswerSource Source { get; set; }
        public Question RawQuestion { get; }
        public Answer RawAnswer { get; }
        public string Hint => RawQuestion.CompleteAnswerDescription();
        public string Title => RawQuestion.CompleteTitle();

        public Answer PrepareRawAnswer()
        {
            // Stores the text exactly as typed, so an invalid entry is saved as entered.
            Source.Set(RawAnswer, Value.Value);
            return RawAnswer;
        }

        public void SetAnswerValue(string value)
        {
            Source.Set(RawAnswer, value);
        }
    }
}
