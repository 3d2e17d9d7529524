/*
 * Picks a RecyclerView layout for each questionnaire item by using the layout resource id itself
 * as the view type. GetItemViewType maps an item to a layout id, and GetItemLayoutId later hands
 * that same number back unchanged, so the two must stay in step. Text inputs are decided by their
 * multiline flag before the table lookup. Every other item is matched by its exact runtime type,
 * so a subclass of a listed type is not found. Unmatched items are logged and shown with a
 * placeholder layout.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Debugging;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;

namespace AlsaNix.Droid.Controls.RecyclerView
{
    public class QuestionnaireTemplateSelector : IMvxTemplateSelector
    {
        /// <summary>
        /// Keys are exact types, and two entries may share a layout: pages and block headers both
        /// use item_top.
        /// </summary>
        private readonly Dictionary<Type, int> _layoutMap =
            new Dictionary<Type, int>
            {
                { typeof(QuestionnairePage), Resource.Layout.item_top },
                { typeof(BlockHeader), Resource.Layout.item_top },
                { typeof(SequentialHeader), Resource.Layout.item_questionnaire_sequencialheader_output },
                { typeof(SubSequentialHeader), Resource.Layout.item_questionnaire_subsequencialheader_output },
                { typeof(QuestionnaireTextOutput), Resource.Layout.item_questionnaire_text_output },
                { typeof(QuestionnaireFormsTextCalculatedOutput), Resource.Layout.item_questionnaire_formstextcalculated_output },
                { typeof(QuestionnaireDateInput), Resource.Layout.item_questionnaire_date_input },
                { typeof(QuestionnaireIntInput), Resource.Layout.item_questionnaire_int_input },
                { typeof(QuestionnaireFloatInput), Resource.Layout.item_questionnaire_float_input },
                { typeof(QuestionnaireRadioButton), Resource.Layout.item_questionnaire_radio_buttons },
                { typeof(QuestionnaireSingleCheckbox), Resource.Layout.item_questionnaire_checkbox_input },
                { typeof(QuestionnairePager), Resource.Layout.item_questionnaire_pager },
                { typeof(QuestionnaireRadioAndTextInput), Resource.Layout.item_questionnaire_radio_and_text_input }
            };

        public int ItemTemplateId { get; set; }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            // This check runs before the table lookup, and the table has no entry for this type,
            // so single-line and multiline text inputs can get different layouts.
            if (forItemObject is QuestionnaireTextInput questionnaireTextInput)
            {
                return questionnaireTextInput.IsMultiline ? Resource.Layout.item_questionnaire_multilinetext_input : Resource.Layout.item_questionnaire_text_input;
            }

            if (_layoutMap.TryGetValue(forItemObject.GetType(), out var layoutId))
            {
                return layoutId;
            }

            Logger.Warning($@"Could not create view for type '{forItemObject?.GetType()?.Name ?? @"null"}'");

            return Resource.Layout.item_nocontent;
        }
    }
}
