/*
 * Wraps one stored date or date-time answer as an editable questionnaire field. The constructor
 * reads the raw string through the AnswerSource and parses it into Value. From then on, each
 * immediate change of Value calls the update action, and PrepareRawAnswer formats Value back into
 * the same slot. The blueprints choose date or date-time mode, and one of them fills a missing
 * answer with today. OpenPicker sets Value from a popup, and ConnectOtherDateField links two
 * fields so that each change recomputes a cross-field Warning.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using AlsaNix.Core.Services.Popup;
using IValueValidator = Prinonor.Questionnaire.MvvmCross.Fields.IValueValidator<System.DateTime?>;
using Instance = Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireDateInput : BaseMvxQuestion<DateTime?>, ITallevioSaveableQuestion
    {
        /// <summary>
        /// Gets this field's date and the linked field's date, either of which may be null, and
        /// returns the error placed in Warning.
        /// </summary>
        public delegate ValidationError DateValidator(DateTime? thisDate, DateTime? otherDate);
        private readonly Action _updateAction;

        public bool IsDateTime;

        /// <summary>
        /// A locked transfer code makes the field read-only, whatever its value.
        /// </summary>
        public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;

        public string Format
        {
            // Returns one of two fixed keys, chosen by IsDateTime; DateTimeBlueprint sets
            // IsDateTime only after construction, so the key is right only once building is done.
            get => IsDateTime ? "TALLEVIO_DateTime" : "TALLEVIO_Date";
        }
        /// <summary>
        /// Read by OpenPicker when the picker opens, so a change applies to the next pick.
        /// </summary>
        public bool DisableFuture { get; set; }

        public string SetDateText => EventedLanguageBinder.Default.GetText("questionnaire_general_setdatetext");

        /// <summary>
        /// Kept apart from Value's validators; only the handler from ConnectOtherDateField writes
        /// it, so it stays empty until a linked field changes.
        /// </summary>
        public readonly INC<ValidationError> Warning = new NC<ValidationError>();

        public QuestionnaireDateInput(
            Question rawQuestion,
            Answer rawAnswer,
            AnswerSource source,
            Action updateAction,
            Instance.IQuestionnaireEntry parent) : base(parent, Parse(source.Get(rawAnswer)))
        {
            Source = source.NotNull();

            RawQuestion = rawQuestion;
            RawAnswer = rawAnswer;
            _updateAction = updateAction;

            // Assigned before the handler is attached, so loading the stored answer does not call
            // the update action.
            Value.Value = Parse(Source.Get(rawAnswer));
            Value.ImmediateChanged += Value_Changed;

            // Only obligatory questions get the mandatory check; optional ones accept null.
            if (RawQuestion.Obligatory)
                Value.AddValidator(new MandatoryFieldValidator<DateTime?>("questionnaire_general_FieldMustNotBeEmpty"));
        }

        /// <summary>
        /// A single handler is attached to both fields, so editing either one recomputes this
        /// field's Warning; the other field's Warning is untouched, and calling this again attaches
        /// the handler a second time.
        /// </summary>
        public void ConnectOtherDateField(QuestionnaireDateInput other, DateValidator validator)
        {
            var handler = new EventHandler((sender, evt) =>
            {
                Warning.Value = validator(Value.Value, other.Value.Value);
            });

            other.Value.Changed += handler;
            Value.Changed += handler;
        }

        /// <summary>
        /// Picks the format by length alone: a string of exactly 10 characters goes to ParseDate,
        /// and one of 11 or more, surrounding whitespace included, goes to ParseDateTime. Null or a
        /// string that does not match gives null rather than throwing.
        /// </summary>
        private static DateTime? Parse(string wert)
        {
            if (wert == null)
                return null;

            if (wert.Length > 10)
                return ParseDateTime(wert);

            return ParseDate(wert);
        }

        private static DateTime? ParseDateTime(string wert)
        {
            if (DateTime.TryParseExact(wert, Constants.TallevioDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime result))
                return result;
            return null;
        }

        private static DateTime? ParseDate(string wert)
        {
            if (DateTime.TryParseExact(wert, Constants.TallevioDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime result))
                return result;
            return null;
        }

        /// <summary>
        /// Runs on every immediate change, including picker results and autofill made after
        /// construction.
        /// </summary>
        void Value_Changed(object sender, EventArgs e)
        {
            _updateAction();
        }

        public AnswerSource Source { get; set; }
        public Question RawQuestion { get; }
        public Answer RawAnswer { get; }
        public string Title => RawQuestion.CompleteTitle();
        public string Hint => RawQuestion.CompleteAnswerDescription();

        /// <summary>
        /// A new command object is built on each read.
        /// </summary>
        public IMvxAsyncCommand PickerCommand => new TallevioAsyncCommand(OpenPicker);

        public class Blueprint : TallevioQuestionBlueprint<DateTime?>
        {
            public Blueprint()
            {
                // Only this blueprint forces the Wert slot; the other two keep whatever Source the
                // blueprint was given.
                Source = AnswerSource.Wert;
            }

            internal override BaseMvxQuestion<DateTime?> BuildInternal(Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireDateInput(RawQuestion, RawAnswer, Source, UpdateAction, parent);
            }
        }

        public class DateTimeBlueprint : TallevioQuestionBlueprint<DateTime?>
        {
            internal override BaseMvxQuestion<DateTime?> BuildInternal(Instance.IQuestionnaireEntry parent)
            {
                var question = new QuestionnaireDateInput(RawQuestion, RawAnswer, Source, UpdateAction, parent);
                // Parsing in the constructor has already picked its format by string length, so
                // this flag affects only the picker, Format and how the answer is saved.
                question.IsDateTime = true;
                return question;
            }
        }

        public class AutofillBlueprint : TallevioQuestionBlueprint<DateTime?>
        {
            internal override BaseMvxQuestion<DateTime?> BuildInternal(Instance.IQuestionnaireEntry parent)
            {
                var question = new QuestionnaireDateInput(RawQuestion, RawAnswer, Source, UpdateAction, parent);

                // Only an empty or unparseable answer is filled, with the local date at midnight
                // when the question is built; an existing answer is kept.
                if (!question.Value.Value.HasValue)
                    question.Value.Value = DateTime.Now.Date;

                return question;
            }
        }


        /// <summary>
        /// Resolves the popup service on each call; a cancelled picker is logged at info level and
        /// leaves Value as it was.
        /// </summary>
        private async Task OpenPicker()
        {
            var disableFuture = DisableFuture;
            var popupService = Mvx.IoCProvider.Resolve<IPopupService>();
            try
            {
                if (IsDateTime)
                    Value.Value = await popupService.PickDateTime(Value.Value, disableFuture).AnyContext();
                else
                    Value.Value = await popupService.PickDate(Value.Value, disableFuture).AnyContext();
            }
            catch (TaskCanceledException exception)
            {
                Logger.Info(exception.Message);
            }
        }

        public Answer PrepareRawAnswer()
        {
            // Writes back in the same format and culture that Parse reads, so a saved answer loads
            // again unchanged; a null value is passed on as null.
            Source.Set(RawAnswer, Value.Value?.ToString(IsDateTime ?  Constants.TallevioDateTimeFormat : Constants.TallevioDateFormat, CultureInfo.InvariantCulture));
            return RawAnswer;
        }

        /// <summary>
        /// Writes the string straight into RawAnswer without parsing it or touching Value, so the
        /// field shows the old date until it is rebuilt.
        /// </summary>
        public void SetAnswerValue(string value)
        {
            Source.Set(RawAnswer, value);
        }
    }
}
