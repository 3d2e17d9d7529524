/*
 * Holds the titles and commands for stepping to the previous and next page, and shows each button
 * only when its title has visible text.
 */
using Prinonor.Questionnaire.Instance;
using MvvmCross.Navigation;
using System.Windows.Input;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnairePager : QuestionnaireEntry
    {
        public QuestionnairePager(string previousTitle, ICommand previousCommand, string nextTitle, ICommand nextCommand, IQuestionnaireEntry parent)
            : base(parent)
        {
            PreviousTitle = previousTitle;
            PreviousCommand = previousCommand;

            NextTitle = nextTitle;
            NextCommand = nextCommand;
        }

        public string PreviousTitle { get; }
        public ICommand PreviousCommand { get; }

        /// <summary>
        /// A null, empty or whitespace-only title hides the button, for example on the first page
        /// where there is no previous step.
        /// </summary>
        public bool IsPreviousVisible => !string.IsNullOrWhiteSpace(PreviousTitle);

        public string NextTitle { get; }
        public ICommand NextCommand { get; }

        public bool IsNextVisible => !string.IsNullOrWhiteSpace(NextTitle);
    }
}
