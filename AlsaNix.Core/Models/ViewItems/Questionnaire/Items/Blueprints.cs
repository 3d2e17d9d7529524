/*
 * Builds questionnaire display blueprints as delegates of the PrepareAction and PrepareActions
 * types declared on ActionQuestionPreparer. Each delegate receives a question q, its answer a and
 * a param object carrying staff and patient data, and returns one blueprint or a list of them.
 * AnswerSource pairs a getter and a setter for one string field of an Answer. Blueprints returned
 * together can therefore store their inputs in different fields of the same answer, such as Wert
 * and Extension1. Several actions prefill a blank answer field as a side effect before returning,
 * so running them changes the answer itself. Members declared with => are rebuilt on every access,
 * while members declared with = hold one shared delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.MvvmCross;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using AlsaNix.Core.Preparer;
using AlsaNix.Core.Preparer.QuestionMatcher;
using MvvmCross.Plugin.FieldBinding.Helper;
using Prinonor.MvvmCross.Plugins.Localisation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Lets a blueprint be told which Answer field to load from and store into; WhoAmI holds the
    /// field name taken through nameof, for example "Extension1".
    /// </summary>
    public class AnswerSource
    {
        public string WhoAmI;

        /// <summary>
        /// Each of these static properties is expression-bodied, so every read builds a new
        /// AnswerSource with fresh delegates; two reads of Wert behave the same but are different
        /// references.
        /// </summary>
        public static AnswerSource Wert => new AnswerSource(nameof(Wert),
            (Answer answer) => answer.Wert,
            (Answer answer, string value) => answer.Wert = value);

        public static AnswerSource Extension1 => new AnswerSource(nameof(Extension1),
            (Answer answer) => answer.Extension1,
            (Answer answer, string value) => answer.Extension1 = value);

        public static AnswerSource Extension2 => new AnswerSource(nameof(Extension2),
            (Answer answer) => answer.Extension2,
            (Answer answer, string value) => answer.Extension2 = value);

        public static AnswerSource Extension3 => new AnswerSource(nameof(Extension3),
            (Answer answer) => answer.Extension3,
            (Answer answer, string value) => answer.Extension3 = value);

        public static AnswerSource Extension4 => new AnswerSource(nameof(Extension4),
            (Answer answer) => answer.Extension4,
            (Answer answer, string value) => answer.Extension4 = value);

        public Func<Answer, string> Source { get; }

        public Action<Answer, string> Target { get; }

        /// <summary>
        /// Nothing is checked here, so a null source or target only shows up as a
        /// NullReferenceException when Get or Set invokes it.
        /// </summary>
        public AnswerSource(string whoAmI, Func<Answer, string> source, Action<Answer, string> target)
        {
            WhoAmI = whoAmI;
            Source = source;
            Target = target;
        }

        /// <summary>
        /// Get and Set just invoke the stored delegates: Extension2.Set(answer, "x") writes
        /// answer.Extension2, and Extension2.Get(answer) then returns "x".
        /// </summary>
        public string Get(Answer answer) => Source(answer);

        public void Set(Answer answer, string value) => Target(answer, value);
    }

    /// <summary>
    /// Static object to create questionnaire elements via blueprints, which are easier to handle.
    /// Item names are based on the Swift classes (to guarantee correct display across platforms)
    /// </summary>
    public static class Blueprints
    {
        #region valid questions allowing unknown question types in Question-File

        /// <summary>
        /// Creates a validly displayed element that does not allow data input.
        /// Basically TextCalculatedOutput without value
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction InvisibleAnswer => (q, a, param) =>
           new QuestionnaireFormsInvisibleEntry.Blueprint(q, a);

        #endregion

        #region user inputs

        /// <summary>
        /// A textbox where the user can write notes.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction FreeText(int maxLength)
           => (q, a, param) => new QuestionnaireTextInput.Blueprint(isMultiline: true, maxLength: maxLength);

        /// <summary>
        /// A date input, which is automatically filled with the current date.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction AutfillDate => (q, a, param) =>
        {
            // Qualified as System.DateTime because inside this class the simple name DateTime in
            // an expression refers to the DateTime member below; .Date drops the time of day.
            DateTime now = System.DateTime.Now.Date;
            // Only a null, empty or whitespace Wert is filled, so an answer that already holds a
            // date keeps it when the questionnaire is prepared again.
            if (string.IsNullOrWhiteSpace(a.Wert))
            {
                // Invariant culture keeps the stored string independent of the device locale; only
                // the format constant decides its shape.
                a.Wert = now.ToString(Constants.TallevioDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            // The prefill lives in the answer itself, so the returned blueprint is the same plain
            // date input that Date produces.
            return new QuestionnaireDateInput.Blueprint();
        };

        /// <summary>
        /// A input for a date without a warning.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction Date => (q, a, param) =>
            new QuestionnaireDateInput.Blueprint();

        /// <summary>
        /// Same date input as Date, plus one AgeValidator in WarningValidators, rebuilt on each run
        /// with the caller's ageWarning, allowNull false and a fixed localisation key.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction Age(int ageWarning) => (q, a, param) =>
            new QuestionnaireDateInput.Blueprint()
            {
                WarningValidators = new List<IValueValidator<DateTime?>>
                {
                    new AgeValidator(
                    ageWarning: ageWarning,
                    allowNull: false,
                    dateProvider: null,
                    key: "questionnaire_admin_validation_bb5age")
                },
            };

        /// <summary>
        /// A input for dates with a time-picker.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction DateTime => (q, a, param) =>
            new QuestionnaireDateInput.DateTimeBlueprint();

        #endregion

        /// <summary>
        /// A text area, which is used for calculated values (such as scores).
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction TextCalculatedOutput => (q, a, param) =>
        {
            // Unlike most inputs here, this blueprint is given the question q itself, while the
            // answer a is not passed.
            return new QuestionnaireFormsTextCalculatedOutput.Blueprint(q);
        };

        #region number input

        /// <summary>
        /// A input for numbers with a minimum and maximum property.
        /// Shows a warning, if the number is not between the min and max.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction NumberBetweenWarning(int min, int max, bool allowNull, string errorKey) =>
            (q, a, param) =>
            {
                // The question's QType picks the input kind, and an unsupported type only throws
                // when the action runs, not when NumberBetweenWarning is called. For example,
                // SingleDigitInt calls this with 0, 9, false and its error key, so an Integer
                // question yields an int input with BetweenValidator(0, 9, false).
                switch (q.QType)
                {
                    case QuestionType.Integer:
                        // min, max, allowNull and errorKey are captured by the lambda, so each run
                        // builds a fresh validator with the same settings.
                        return new QuestionnaireIntInput.Blueprint()
                        {
                            ParsedWarningValidators = new List<IValueValidator<int?>>
                            {
                                new BetweenValidator(min, max, allowNull, key: errorKey)
                            }
                        };

                    case QuestionType.FloatingPoint:
                        // Float questions get BetweenValidatorFloat, but the bounds arrive as
                        // ints, so a float range built here always has whole-number ends.
                        return new QuestionnaireFloatInput.Blueprint()
                        {
                            ParsedWarningValidators = new List<IValueValidator<float?>>
                            {
                                new BetweenValidatorFloat(min, max, allowNull, key: errorKey)
                            }
                        };

                    default:
                        // Any QType other than Integer or FloatingPoint ends here with an
                        // InvalidOperationException.
                        throw new InvalidOperationException($"Only valid for int or float, got {q.Type}");
                }
            };

        /// <summary>
        /// A standard int input, which warns about all input which is not a one digit number.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction SingleDigitInt => NumberBetweenWarning(0, 9, false, "questionnaire_general_IntFieldTooLongError");

        #endregion

        /// <summary>
        /// ifItem is passed unchanged to the combined radio and text blueprint; q and a are not
        /// used.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction RadioAndText(int ifItem) =>
            (q, a, param) =>
                new QuestionnaireRadioAndTextInput.RadioTextBlueprint(ifItem);

        /// <summary>
        /// Container for other items.
        /// List subQuestionMatcher creates all items inside this element.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction Group(params IQuestionMatcher[] subQuestionMatcher) =>
        (q, a, param) =>
        {
            // The group's header is a radio button bound to this same question and answer through
            // RawQuestion and RawAnswer.
            var radioButtonBlueprint = new QuestionnaireRadioButton.Blueprint()
            {
                RawQuestion = q,
                RawAnswer = a
            };
            // Because subQuestionMatcher is a params array, calling Group with no matchers passes
            // an empty array rather than null.
            return new QuestionnaireVariableGroup.Blueprint(q, radioButtonBlueprint, subQuestionMatcher);
        };

        public static ActionQuestionPreparer.PrepareAction RoomGroup(params IQuestionMatcher[] subQuestionMatcher) =>
        (q, a, param) =>
        {
            // Unlike Group, the header here is an int input.
            var intInputBlueprint = new QuestionnaireIntInput.Blueprint()
            {
                RawQuestion = q,
                RawAnswer = a
            };
            // The sub-matchers reach the group in the same way as in Group; only the header
            // blueprint differs.
            return new QuestionnaireRoomVariableGroup.Blueprint(q, intInputBlueprint, subQuestionMatcher);
        };

        /// <summary>
        /// Takes exactly one matcher instead of a params array, and that matcher is passed to the
        /// group as given.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction DiagnosticGroup(IQuestionMatcher subQuestionMatcher) =>
        (q, a, param) =>
        {
            var radioButtonBlueprint = new QuestionnaireRadioButton.Blueprint()
            {
                RawQuestion = q,
                RawAnswer = a
            };
            // The header built just above is wired the same way as in Group, with a radio button
            // bound to q and a.
            return new QuestionnaireDiagnosticGroup.Blueprint(q, radioButtonBlueprint, subQuestionMatcher);
        };

        /// <summary>
        /// Text-input with keyboard.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction DetailedDefinition = (q, a, param) =>
            new QuestionnaireTextInput.Blueprint(isMultiline: true, maxLength: 0)
            {
                Source = AnswerSource.Extension1,
            };

        /// <summary>
        /// Name and Lastname combined in one validElelemnt
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions SurnameAndLastname = (q, a, param) =>
        {
            // Two single-line inputs share one answer: the first reads and writes Extension1 and
            // the second Extension2, leaving Wert untouched; no titles are set.
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1,
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension2,
                }
            };
        };

        /// <summary>
        /// Name and Lastname combined in one validElelemnt
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions SurnameLastnameV2 = (q, a, param) =>
        {
            // Same field split as SurnameAndLastname, but the titles are looked up inside the
            // lambda, so they follow the language active when the action runs; hints are cleared
            // to empty strings.
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1,
                    Title = EventedLanguageBinder.Default.GetText("questionnaire_general_surname"),
                    Hint = string.Empty,
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension2,
                    Title = EventedLanguageBinder.Default.GetText("questionnaire_general_lastname"),
                    Hint = string.Empty,
                }
            };
        };

        /// <summary>
        /// Single text field stored in the answer value, titled as surname.
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions SurnameCaseNumber = (q, a, param) =>
        {
            // A one-item list, so this fits the PrepareActions signature while storing the single
            // text in Wert.
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Wert,
                    Title = EventedLanguageBinder.Default.GetText("questionnaire_general_surname"),
                    Hint = string.Empty,
                },
            };
        };

        /// <summary>
        /// Name, Lastname and insurance/case number combined as read-only fields.
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions SurnameLastnameFallnummer = (q, a, param) =>
        {
            // All three inputs are read-only. The third stores its text in Wert and is explicitly
            // not mandatory, while the first two keep the blueprint's default IsMandatory.
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1,
                    Title = EventedLanguageBinder.Default.GetText("questionnaire_general_surname"),
                    Hint = string.Empty,
                    Editable = false,
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension2,
                    Title = EventedLanguageBinder.Default.GetText("questionnaire_general_lastname"),
                    Hint = string.Empty,
                    Editable = false,
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Wert,
                    Title = EventedLanguageBinder.Default.GetText("questionnaire_general_InsuranceAndCaseNumber"),
                    Hint = string.Empty,
                    Editable = false,
                    IsMandatory = false
                }
            };
        };

        /// <summary>
        /// Prefills Wert with the staff member's display name.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction Signature = (q, a, param) =>
        {
            // param.Staff is read only when Wert is blank, so an existing signature is never
            // replaced.
            if (string.IsNullOrWhiteSpace(a.Wert))
                a.Wert = param.Staff.DisplayName;

            return new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0);
        };

        /// <summary>
        /// Prefills the answer with the patients name.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction PatientName = (q, a, param) =>
        {
            // The check and the prefill both use Extension1, so an edited or stored name is kept.
            if (string.IsNullOrWhiteSpace(a.Extension1))
            {
                var patient = param.Patient;
                // The format has a space before the comma: Lastname "B" and Firstname "A" give "B
                // , A".
                a.Extension1 = $"{patient.Lastname} , {patient.Firstname}";
            }

            return new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0);
        };

        /// <summary>
        /// Prefills the field with the first name from patients profile.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction FirstName = (q, a, param) =>
        {
            // Prefills Wert from the patient's first name only when it is blank.
            if (string.IsNullOrWhiteSpace(a.Wert))
            {
                a.Wert = param.Patient.Firstname;
            }

            // Read-only and optional, so the profile value shown cannot be changed here, and an
            // empty profile name does not block the form.
            return new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
            {
                IsMandatory = false,
                Editable = false
            };
        };

        /// <summary>
        /// Prefills the field with the last name from patients profile.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction LastName = (q, a, param) =>
        {
            // Same as FirstName, but the last name goes into Wert.
            if (string.IsNullOrWhiteSpace(a.Wert))
            {
                a.Wert = param.Patient.Lastname;
            }

            return new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
            {
                IsMandatory = false,
                Editable = false
            };
        };

        /// <summary>
        /// Prefills the field with the last name from patients profile.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction LastNameInExtension1 = (q, a, param) =>
        {
            // Checks and fills Extension1 instead of Wert, so Wert stays free for another value.
            if (string.IsNullOrWhiteSpace(a.Extension1))
            {
                a.Extension1 = param.Patient.Lastname;
            }

            return new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
            {
                IsMandatory = false,
                Editable = false
            };
        };

        /// <summary>
        /// The date input stores its value in Wert and the text input in Extension1 of the same
        /// answer.
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions DateAndText = (q, a, param) =>
        {
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireDateInput.Blueprint
                {
                    Source = AnswerSource.Wert
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1
                }
            };
        };

        /// <summary>
        /// A float input with no validators, unlike NumberBetweenWarning.
        /// </summary>
        public static ActionQuestionPreparer.PrepareAction FloatInput = (q, a, param) =>
            new QuestionnaireFloatInput.Blueprint();

        /// <summary>
        /// The radio state goes into Wert and the free text into Extension1, with an empty title
        /// and hint so only the radio carries a label.
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions RadiobuttonAndText = (q, a, param) =>
        {
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireRadioButton.Blueprint()
                {
                    Source = AnswerSource.Wert
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1, 
                    Title = "",
                    Hint = ""
                },
            };
        };

        /// <summary>
        /// The number goes into Wert and the text into Extension1; the hint is looked up at run
        /// time under the remarks key.
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions IntAndText = (q, a, param) =>
        {
            return new List<IQuestionnaireEntryBlueprint>{
                new QuestionnaireIntInput.Blueprint()
                {
                    Source = AnswerSource.Wert
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1,
                    Title = "",
                    Hint = EventedLanguageBinder.Default.GetText("questionnaire_general_Remarks"),
                }
            };
        };

        /// <summary>
        /// The checkbox state goes into Wert and the text into Extension1, following the same split
        /// as RadiobuttonAndText.
        /// </summary>
        public static ActionQuestionPreparer.PrepareActions CheckboxAndText = (q, a, param) =>
        {
            return new List<IQuestionnaireEntryBlueprint>
            {
                new QuestionnaireSingleCheckbox.Blueprint()
                {
                    Source = AnswerSource.Wert
                },
                new QuestionnaireTextInput.Blueprint(isMultiline: false, maxLength: 0)
                {
                    Source = AnswerSource.Extension1,
                    Title = "",
                    Hint = ""
                },
            };
        };
    }
}
