/*
 * Builds one single-choice question from the stored question and answer. Its items come from a
 * labelled list when the label count, the content count and Raster all agree. Otherwise they are
 * derived only from Content, as a number range or a comma list, or from Raster. Picking an item
 * copies its answer value into Value, which carries the mandatory check and is what gets saved
 * through the AnswerSource.
 */
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using System;
using System.Collections.Generic;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using Prinonor.MvvmCross.Plugins.Localisation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireRadioButton : MutableQuestion<string>
    {
        public class Blueprint : TallevioQuestionBlueprint
        {
            public override IQuestionnaireEntry Build(IQuestionnaireEntry parent)
            {
                return new QuestionnaireRadioButton(RawQuestion, RawAnswer, Source, UpdateAction, parent);
            }
        }



        public readonly INC<QuestionnaireRadioButtonItem> SelectedItem;
        public readonly List<QuestionnaireRadioButtonItem> Items = new List<QuestionnaireRadioButtonItem>();

        public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;

        public QuestionnaireRadioButton(Models.Database.User.Questionnaire.Question rawQuestion, Answer rawAnswer, AnswerSource source, Action updateAction, IQuestionnaireEntry parent)
            : base(rawQuestion, rawAnswer, updateAction, parent)
        {
            Source = source.NotNull();

            FillRadioItemsGoodCase(rawQuestion);

            // Value and SelectedItem are both loaded from the stored answer before the Changed
            // handler is hooked, so loading does not trigger the update action.
            Value.Value = source.Get(rawAnswer);

            // Find returns null when no item's AnswerValue equals the stored value, so an unknown
            // or empty answer starts with nothing selected.
            SelectedItem = new NC<QuestionnaireRadioButtonItem> { Value = Items.Find(i => i.AnswerValue.Equals(source.Get(rawAnswer))) };
            SelectedItem.Changed += SelectedItemChanged;
            RegisterUpdateAction(SelectedItem);

            if (RawQuestion.Obligatory)
            {
                Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
            }
        }

        public string Title => RawQuestion.CompleteTitle();

        public string Hint => "";

        public string DeleteButtonText => EventedLanguageBinder.Default.GetText("questionnaire_general_deleteselection");
        public bool ShowDeleteButton => !RawQuestion.Obligatory;

        /// <summary>
        /// Builds items without labels, so each button shows its answer value as its title.
        /// </summary>
        private void FillRadioItemsWorstCase(Models.Database.User.Questionnaire.Question rawQuestion)
        {
            if (rawQuestion.Content != null)
            {
                // Removes the ",+text" marker so the rest parses as a plain range or list; for
                // example, "1-5,+text" becomes "1-5".
                string rawContent = rawQuestion.Content.Replace(",+text", "");

                if (rawQuestion.GetContentType() == ContentType.Range || rawQuestion.GetContentType() == ContentType.RangeAndText)
                {
                    var raw = rawContent.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    var text = rawQuestion.Text2Text3AsRadioQuestionItems();
                    // Both ends are inclusive: "1-5" yields items "1" to "5".
                    for (int i = int.Parse(raw[0]); i <= int.Parse(raw[1]); i++)
                    {
                        //Eingabefelder für jede Antwort anlegen
                        Items.Add(new QuestionnaireRadioButtonItem(null, i.ToString(), IsEditable));
                    }
                }
                else if (rawQuestion.GetContentType() == ContentType.Raster || rawQuestion.GetContentType() == ContentType.RasterInhaltMismatch || rawQuestion.GetContentType() == ContentType.RasterAndText)
                {

                    // A list such as "a,b,c" yields one item for each non-empty entry, keeping the
                    // entry text as its value.
                    var raw = rawContent.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var value in raw)
                    {
                        Items.Add(new QuestionnaireRadioButtonItem(null, value, IsEditable));
                    }
                }
                else
                {
                    // Other content types log a warning and add no items, leaving an empty radio
                    // group.
                    Logger.Warning("Dieser Fall darf eigentlich nicht auftreten. " + rawQuestion);
                }
            }
            else
            {
                
                Logger.Warning("Dieser Fall darf eigentlich nicht auftreten. Aber wir versuchen mal was daraus zu machen.");
                if (rawQuestion.Raster != null)
                {
                    // This fallback numbers its items from zero, so Raster 3 yields "0", "1" and
                    // "2".
                    for (int i = 0; i < RawQuestion.Raster; i++)
                    {
                        Items.Add(new QuestionnaireRadioButtonItem(null, i.ToString(), IsEditable));
                    }
                }
            }
        }

        private void FillRadioItemsGoodCase(Models.Database.User.Questionnaire.Question rawQuestion)
        {
            if (rawQuestion.Content == null)
            {
                FillRadioItemsWorstCase(rawQuestion);
                return;
            }

            // The three checks require labels, content entries and Raster to agree; for example,
            // 3, 3 and 3 pass, while 3, 3 and 4 fall back to the unlabelled items.
            if (rawQuestion.Text2Text3RadioAnswerCount() != rawQuestion.InhaltRadioAnswerCount())
            {
                FillRadioItemsWorstCase(rawQuestion);
                return;
            }

            if (rawQuestion.Text2Text3RadioAnswerCount() != rawQuestion.Raster)
            {
                FillRadioItemsWorstCase(rawQuestion);
                return;
            }

            var answers = rawQuestion.AnswerValues();
            var labels = rawQuestion.Text2Text3AsRadioQuestionItems();
            // Answer values and labels are paired by position, so the label at index i describes
            // the answer at index i.
            for (var i = 0; i < answers.Length; i++)
            {
                Items.Add(new QuestionnaireRadioButtonItem(labels[i], answers[i], IsEditable));
            }
        }
        public IMvxCommand DeleteSelectionCommand => new MvxCommand(DeleteSelection);

        private void DeleteSelection()
        {
            // Goes through SelectedItemChanged, which clears Value but returns before calling
            // UpdateAction.
            SelectedItem.Value = null;
        }

        private void SelectedItemChanged(object sender, EventArgs e)
        {
            if (SelectedItem.Value == null)
            {
                Value.Value = null;
                return;
            }

            // The update action runs only after a real selection, not when the selection is
            // cleared.
            Value.Value = SelectedItem.Value.AnswerValue;
            UpdateAction();
        }

        public override Models.Database.User.Questionnaire.Answer PrepareRawAnswer()
        {
            var rawAnswer = base.PrepareRawAnswer();
            // Writes Value, the selected item's answer value or null, into the answer returned by
            // the base PrepareRawAnswer.
            Source.Set(rawAnswer, Value.Value);
            return rawAnswer;
        }

        public override void SetAnswerValue(string value)
        {
            // Writes the given string through the source without changing the selection or Value.
            var rawAnswer = base.PrepareRawAnswer();
            Source.Set(rawAnswer, value);
        }
    }
}
