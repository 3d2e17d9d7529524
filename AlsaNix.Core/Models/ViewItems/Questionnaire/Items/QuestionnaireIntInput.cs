/*
 * Presents one stored answer as a text field that is also parsed as an integer. The constructor
 * reads the starting text through the AnswerSource and hooks every immediate change of the parsed
 * value to the update action. It also sets up a warning check on the parsed value and, for
 * obligatory questions, a mandatory check on the text. Saving writes the current text back into
 * the same Answer object through the same source.
 */
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using System;
using System.Collections.Generic;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireIntInput : IntParsingQuestion, ITallevioSaveableQuestion
    {
        public class Blueprint : TallevioQuestionBlueprint<string, int?>
        {
            internal override BaseMvxQuestion<string> BuildInternal(IQuestionnaireEntry parent)
            {
                // The blueprint's parsed warning validators become the Warning list; the mandatory
                // check is added separately in the constructor.
                return new QuestionnaireIntInput(RawQuestion, RawAnswer, Source, UpdateAction, ParsedWarningValidators, parent);
            }
        }

        private readonly Action _updateAction;
        public AnswerSource Source { get; set; }
        /// <summary>
        /// Kept apart from the validators on Value: these run against the parsed int?, not the raw
        /// text.
        /// </summary>
        public readonly ValidationNc<int?> Warning;

        public QuestionnaireIntInput(Models.Database.User.Questionnaire.Question rawQuestion, Answer rawAnswer,
            AnswerSource source, Action updateAction, List<IValueValidator<int?>> warningValidators, IQuestionnaireEntry parent)
            : base(parent, "questionnaire_validation_novalue", source.Get(rawAnswer))
        {
            RawQuestion = rawQuestion.NotNull();
            RawAnswer = rawAnswer.NotNull();
            _updateAction = updateAction.NotNull();
            Source = source.NotNull();

            // Fires on each immediate change of the parsed value, so the update action runs while
            // the user is still typing.
            ParsedValue.ImmediateChanged += ParsedValue_Changed;
            Warning = new ValidationNc<int?>(ParsedValue, warningValidators);

            // Runs the warning validators once on the starting value, so a stored answer that is
            // already out of range shows its warning before any edit.
            Warning.Validate();
            if (RawQuestion.Obligatory)
            {
                Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
            }
        }

        /// <summary>
        /// False only when the answer's Codtr equals the Locked transfer code; any other code keeps
        /// the field editable.
        /// </summary>
        public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;

        private void ParsedValue_Changed(object sender, EventArgs e)
        {
            _updateAction();
        }

        public Models.Database.User.Questionnaire.Question RawQuestion { get; }
        public Models.Database.User.Questionnaire.Answer RawAnswer { get; }

        public string Hint => RawQuestion.CompleteAnswerDescription();
        public string Title => RawQuestion.CompleteTitle();

        /// <summary>
        /// Stores the raw text, not the parsed number, and returns the same RawAnswer instance it
        /// was given at construction.
        /// </summary>
        public Models.Database.User.Questionnaire.Answer PrepareRawAnswer()
        {
            Source.Set(RawAnswer, Value.Value);
            return RawAnswer;
        }

        public void SetAnswerValue(string value)
        {
            // Writes the given string into the answer without touching Value, so the shown field
            // and the stored answer can differ until the next PrepareRawAnswer.
            Source.Set(RawAnswer, value);
        }
    }
}
