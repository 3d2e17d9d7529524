/*
 * Combines a radio group with a free-text field that opens only when the choice whose number
 * equals ShowTextFieldIf is picked. SelectedItem holds the chosen item, Value holds the free text,
 * and AnswerValue merges the two into one string. The radio buttons must be built and their change
 * handler hooked before the stored answer is loaded, because loading selects an item and that
 * handler sets ShowTextField. Saving puts the chosen number into Wert and the text into
 * Extension1.
 */
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using MvvmCross.Commands;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Exceptions;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.MvvmCross.Plugins.Localisation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireRadioAndTextInput : MutableQuestion<string>
    {
        public class RadioTextBlueprint : TallevioQuestionBlueprint<string>
        {
            public RadioTextBlueprint(int value)
            {
                Value = value;
            }

            public int Value { get; }

            internal override BaseMvxQuestion<string> BuildInternal(IQuestionnaireEntry parent)
            {
                return new QuestionnaireRadioAndTextInput(RawQuestion, RawAnswer, Source, UpdateAction, parent, Value);
            }
        }

        public QuestionnaireRadioAndTextInput(Models.Database.User.Questionnaire.Question rawQuestion, Answer rawAnswer, AnswerSource source, Action updateAction, IQuestionnaireEntry parent, int showTextFieldIf)
            : base(rawQuestion, rawAnswer, updateAction, parent)
        {
            Source = source;
            ShowTextFieldIf = showTextFieldIf;
            
            // Must come before InitValues, because the AnswerValue setter looks the stored value
            // up in Items.
            InitRadioButtons();
            InitValues();

            AddValidators();
            RegisterUpdateAction(Value);
        }

        /// <summary>
        /// With no choice picked, or while the text field is shown, the answer is mandatory.
        /// Picking any other choice skips the check.
        /// </summary>
        private void AddValidators()
        {
            if (RawQuestion.Obligatory)
            {
                // With no choice picked, or while the text field is shown, the answer is
                // mandatory. Picking any other choice skips the check.
                var validator = new ConditionalValidator<string>(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"),
                    ShouldValidate);
                Value.AddValidator(validator);
            }
        }

        private bool ShouldValidate()
        {
            return ShowTextField.Value || SelectedItem.Value == null;
        }

        private void InitRadioButtons()
        {
            if (RawQuestion.GetContentType() != ContentType.RasterAndText &&
                RawQuestion.GetContentType() != ContentType.RangeAndText)
            {
                throw new InvalidConfigurationException("This ViewType should only be used for the ContentTypes RasterAndText and RangeAndText");
            }

            // Raster is the number of radio buttons to build, so a null Raster cannot be used.
            if (RawQuestion.Raster == null || RawQuestion.Raster == null) throw new InvalidConfigurationException("The RawQuestion Raster Property is null. That should not happen");
            // The labels are indexed from zero while the answer values start at 1, so the label
            // list must hold at least Raster entries.
            var text = RawQuestion.Text2Text3AsRadioQuestionItems();
            for (int i = 1; i <= RawQuestion.Raster; i++)
            {
                // With Raster 4, this builds items with values "1" to "4", labelled text[0] to
                // text[3].
                Items.Add(new QuestionnaireRadioButtonItem( text[i - 1], i.ToString(), IsEditable));
            }

            SelectedItem.Changed += SelectedItem_Changed;
        }

        private void SelectedItem_Changed(object sender, EventArgs e)
        {
            // With ShowTextFieldIf 3, picking item "3" shows the text field, picking "1" hides it,
            // and clearing the selection hides it as well.
            ShowTextField.Value = SelectedItem.Value != null && ShowTextFieldIf == int.Parse(SelectedItem.Value.AnswerValue);
        }

        private void InitValues()
        {
            // Goes through the setter, so a stored number selects its radio button; Extension1
            // then overwrites whatever text the setter left in Value.
            AnswerValue = RawAnswer.Wert;
            Value.Value = RawAnswer.Extension1;
        }

        public INC<bool> ShowTextField = new NC<bool>();
        public readonly INC<QuestionnaireRadioButtonItem> SelectedItem = new NC<QuestionnaireRadioButtonItem>();
        public readonly List<QuestionnaireRadioButtonItem> Items = new List<QuestionnaireRadioButtonItem>();

        public string Title => RawQuestion.CompleteTitle();

        public string Description => "";

        public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;

        public int ShowTextFieldIf { get; }

        /// <summary>
        /// Each read creates a new command instance.
        /// </summary>
        public IMvxCommand DeleteSelectionCommand => new MvxCommand(DeleteSelection);
        public string DeleteButtonText => EventedLanguageBinder.Default.GetText("questionnaire_general_deleteselection");
        public bool ShowDeleteButton => !RawQuestion.Obligatory;

        private void DeleteSelection()
        {
            // The null branch of the setter clears both the text and the selection.
            AnswerValue = null;
        }

        public string AnswerValue
        {
            get
            {
                // While the text field is shown, the free text stands for the whole answer;
                // otherwise it is the chosen item's number, or null if nothing is picked.
                if (ShowTextField.Value) return Value.Value;
                if (SelectedItem.Value == null) return null;
                return SelectedItem.Value.AnswerValue;
            }
            set
            {
                if (value == null)
                {
                    Value.Value = null;
                    SelectedItem.Value = null;
                    return;
                }
                // For example, with ShowTextFieldIf 4, setting "2" clears the text and selects
                // item "2", while setting "4" keeps the text. A number with no matching item
                // leaves nothing selected.
                if (int.TryParse(value, out int number))
                {
                    // Free text is kept only for the choice that opens the field, so stale text
                    // is dropped when a plain choice is set.
                    if (ShowTextFieldIf != number)
                    {
                        Value.Value = null;
                    }
                    SelectedItem.Value = Items.FirstOrDefault(rb => value.Equals(rb.AnswerValue));
                    return;
                }

                // A value that is not an integer counts as free text: the choice that opens the
                // text field is selected and the string becomes its text.
                SelectedItem.Value = Items.FirstOrDefault(rb => ShowTextFieldIf.ToString().Equals(rb.AnswerValue));
                Value.Value = value;
            }
        }
        public override Models.Database.User.Questionnaire.Answer PrepareRawAnswer()
        {
            var rawAnswer = base.PrepareRawAnswer();
            // Wert is null when no choice is picked; Extension1 gets whatever text Value currently
            // holds.
            rawAnswer.Wert = SelectedItem.Value?.AnswerValue;
            rawAnswer.Extension1 = Value.Value;
            return rawAnswer;
        }

        public override void SetAnswerValue(string value)
        {
            // Changes only Wert on the answer returned by the base PrepareRawAnswer; Extension1,
            // the selection and the text field stay as they are.
            var rawAnswer = base.PrepareRawAnswer();
            rawAnswer.Wert = value;
        }
    }
}
