/*
 * Holds one radio choice: the stored answer value, an optional label and whether the user may
 * change it.
 */
namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireRadioButtonItem
    {
        public QuestionnaireRadioButtonItem(string description, string answerValue, bool isEditable)
        {
            Description = description;
            AnswerValue = answerValue;
            IsEditable = isEditable;
        }

        public string Description { get; }

        public string AnswerValue { get; }

        public bool IsEditable { get; }

        /// <summary>
        /// Items built without a label, such as the numbered fallback items, show their answer
        /// value, for example "3".
        /// </summary>
        public string Title => Description ?? AnswerValue;
    }
}
