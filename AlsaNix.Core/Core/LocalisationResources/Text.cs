/*
 * Holds the lookup keys for localized UI text as string constants, grouped in nested classes whose
 * path mostly mirrors the key. For example, Text.Caregiver.Create.Save holds
 * "caregiver_create_save". Callers pass these keys to a text source, as CaregiverCreateViewModel
 * does with TextSource.GetText. Because the members are const, their values are copied into the
 * calling code at compile time, so changing a value needs the callers rebuilt.
 */
using System;
using Prinonor.Common.Debugging;

namespace Core.LocalisationResources
{
    /// <summary>
    /// Top-level container, with every key reached as Text.Group.Member; for example,
    /// Text.Error.Timeout holds "error_timeout".
    /// </summary>
    public sealed class Text
    {
        /// <summary>
        /// The constructor does nothing; these classes hold no instance state and carry data only
        /// through their constants.
        /// </summary>
        public Text()
        {
        }

        /// <summary>
        /// Keys for the caregiver creation screen; CaregiverCreateViewModel reads the Create
        /// constants for its field hints and save button text.
        /// </summary>
        public sealed class Caregiver
        {
            public Caregiver()
            {
            }

            public sealed class Create
            {        
                /// <summary>
                /// Hints for the seven inputs the caregiver form requires, mapped one to one onto
                /// the FirstNameHint through ProfessionHint properties of the view model.
                /// </summary>
                public const string Birthday = "caregiver_create_birthday";
                public const string Civilstate = "caregiver_create_civilstate";
                public const string Cohabitant = "caregiver_create_cohabitant";
                public const string Firstname = "caregiver_create_firstname";
                public const string Lastname = "caregiver_create_lastname";
                public const string Profession = "caregiver_create_profession";
                public const string Relationship = "caregiver_create_relationship";
                /// <summary>
                /// Label of the confirm button, read through SaveButtonText; it is a string here,
                /// while Text.Dialog.Save is a class.
                /// </summary>
                public const string Save = "caregiver_create_save";
                public const string Title = "caregiver_create_title";
                public Create()
                {
                }

                /// <summary>
                /// Nested inside Create, so the key gains one more segment:
                /// "caregiver_create_select_title".
                /// </summary>
                public sealed class Select
                {
                    public const string Title = "caregiver_create_select_title";
                    public Select()
                    {
                    }
                }
            }
        }

        public sealed class Dialog
        {
            /// <summary>
            /// AreYouSureToSave keeps its mixed case in the key, so rebuilding a key by lowercasing
            /// the class path would not give this string.
            /// </summary>
            public const string AreYouSureToSave = "dialog_AreYouSureToSave";
            public const string Attention = "dialog_attention";
            public const string No = "dialog_no";
            public const string Ok = "dialog_ok";
            public const string Yes = "dialog_yes";
            public Dialog()
            {
            }

            /// <summary>
            /// Texts for the configuration dialog, with separate hint keys for the company and
            /// staff entries.
            /// </summary>
            public sealed class Config
            {
                public const string Companyhint = "dialog_config_companyhint";
                public const string Failure = "dialog_config_failure";
                public const string Message = "dialog_config_message";
                public const string Staffhint = "dialog_config_staffhint";
                public const string Title = "dialog_config_title";
                public Config()
                {
                }
            }

            public sealed class Deleteform
            {
                public const string Confirmation = "dialog_deleteform_confirmation";
                public Deleteform()
                {
                }
            }

            /// <summary>
            /// A class, unlike the constant Text.Caregiver.Create.Save, so each is told apart by
            /// its full path.
            /// </summary>
            public sealed class Save
            {

                public const string Questionnaire = "dialog_save_questionnaire";
                public const string Title = "dialog_save_title";
                public Save()
                {
                }
            }
        }

        /// <summary>
        /// Keys per failure kind. Text.Error is separate from the constant Text.Log.Severity.Error;
        /// inside Severity, the simple name Error refers to that constant, not to this class.
        /// </summary>
        public sealed class Error
        {
            public const string Cancelled = "error_cancelled";
            public const string Database = "error_database";
            public const string Nointernet = "error_nointernet";
            public const string Offlineloginfailed = "error_offlineloginfailed";
            public const string Server = "error_server";
            public const string Staffunknown = "error_staffunknown";
            public const string Timeout = "error_timeout";
            public const string Unauthorized = "error_unauthorized";
            public const string Unknown = "error_unknown";
            public Error()
            {
            }
        }

        public sealed class Log
        {
            public const string Title = "log_title";
            public Log()
            {
            }

            /// <summary>
            /// Labels for the five log levels, the same five levels that LogFilterSelection has
            /// flags for.
            /// </summary>
            public sealed class Severity
            {
                public const string Debug = "log_severity_debug";
                public const string Error = "log_severity_error";
                public const string Info = "log_severity_info";
                public const string Trace = "log_severity_trace";
                public const string Warning = "log_severity_warning";
                public Severity()
                {
                }
            }
        }

        /// <summary>
        /// Login screen texts. The field hints sit one level deeper, as in
        /// Text.Login.Password.Hint, which holds "login_password_hint".
        /// </summary>
        public sealed class Login
        {
            public const string Expired = "login_expired";
            public const string Idunknown = "login_idunknown";
            public const string Loginbutton = "login_loginbutton";
            public const string Noinput = "login_noinput";
            public const string Version = "login_version";

            public Login()
            {
            }

            public sealed class Companyid
            {
                public const string Hint = "login_companyid_hint";
                public Companyid()
                {
                }
            }
            
            public sealed class Password
            {
                public const string Hint = "login_password_hint";
                public Password()
                {
                }
            }

            public sealed class Userid
            {
                public const string Hint = "login_userid_hint";
                public Userid()
                {
                }
            }

            public sealed class Username
            {
                public const string Hint = "login_username_hint";

                public Username()
                {

                }
            }
        }

        /// <summary>
        /// Logout has no constants of its own; its only key is Text.Logout.Warning.Message.
        /// </summary>
        public sealed class Logout
        {
            public Logout()
            {
            }

            public sealed class Warning
            {
                public const string Message = "logout_warning_message";
                public Warning()
                {
                }
            }
        }

        public sealed class Mainsettings
        {
            /// <summary>
            /// Inside Mainsettings this Logout constant hides the class Text.Logout, so code here
            /// has to write Text.Logout to reach the class.
            /// </summary>
            public const string Logout = "mainsettings_logout";
            public const string Refresh = "mainsettings_refresh";
            public Mainsettings()
            {
            }
        }

        /// <summary>
        /// Text.Message is separate from Text.Sync.Message; inside Text.Sync the simple name
        /// Message refers to the nested class, not this one.
        /// </summary>
        public sealed class Message
        {
            public const string Done = "message_done";
            public Message()
            {
            }

            public sealed class Loading
            {
                public const string Title = "message_loading_title";
                public Loading()
                {
                }
            }
        }

        /// <summary>
        /// Questionnaire texts, split into per-form groups and shared groups: General, Header,
        /// Pager and Validation.
        /// </summary>
        public sealed class Questionnaire
        {
            public Questionnaire()
            {
            }

            public sealed class Admin
            {
                public Admin()
                {
                }

                /// <summary>
                /// Admin and Mds hold Title and TitleShort as classes with V2 and V3 variants,
                /// while Hw and Mh hold them as single constants. The caller picks the variant; for
                /// example, Text.Questionnaire.Admin.Title.V3 holds "questionnaire_admin_title_v3".
                /// </summary>
                public sealed class Title
                {
                    public const string V2 = "questionnaire_admin_title_v2";
                    public const string V3 = "questionnaire_admin_title_v3";
                    public Title()
                    {
                    }
                }

                public sealed class TitleShort
                {
                    /// <summary>
                    /// The key keeps the capital S ("questionnaire_admin_titleShort_v2"), so it
                    /// does not follow the lowercase pattern of the other segments.
                    /// </summary>
                    public const string V2 = "questionnaire_admin_titleShort_v2";
                    public const string V3 = "questionnaire_admin_titleShort_v3";
                    public TitleShort()
                    {
                    }
                }

                /// <summary>
                /// The class name Validation appears under Admin, Mds, Mh and Questionnaire itself,
                /// so each one has to be qualified by its parent.
                /// </summary>
                public sealed class Validation
                {
                    public const string Aa1 = "questionnaire_admin_validation_aa1";
                    public const string Bb5 = "questionnaire_admin_validation_bb5";
                    public const string Bb5age = "questionnaire_admin_validation_bb5age";
                    public Validation()
                    {
                    }
                }
            }

            public sealed class Create
            {
                public const string New = "questionnaire_create_new";
                public Create()
                {
                }

                /// <summary>
                /// The Select segment adds to the key, giving
                /// "questionnaire_create_select_formtype".
                /// </summary>
                public sealed class Select
                {
                    public const string Formtype = "questionnaire_create_select_formtype";
                    public Select()
                    {
                    }
                }
            }

            /// <summary>
            /// Texts shared across forms. Several keep mixed case, such as
            /// "questionnaire_general_CaseNumber", so lookups should go through these constants,
            /// not through strings rebuilt from the path.
            /// </summary>
            public sealed class General
            {
                public const string CaseNumber = "questionnaire_general_CaseNumber";
                public const string Deleteselection = "questionnaire_general_deleteselection";
                public const string DualPlaceholder = "questionnaire_general_DualPlaceholder";
                public const string FieldMustNotBeEmpty = "questionnaire_general_FieldMustNotBeEmpty";
                /// <summary>
                /// Error keys for numeric input, covering invalid characters in floats and
                /// over-long float or integer entries.
                /// </summary>
                public const string FloatFieldContainsInvalidCharError = "questionnaire_general_FloatFieldContainsInvalidCharError";
                public const string FloatFieldTooLongError = "questionnaire_general_FloatFieldTooLongError";
                public const string InsuranceAndCaseNumber = "questionnaire_general_InsuranceAndCaseNumber";
                public const string IntFieldTooLongError = "questionnaire_general_IntFieldTooLongError";
                public const string Lastname = "questionnaire_general_lastname";
                public const string NothingToSeeHere = "questionnaire_general_nothingToSeeHere";
                public const string Remarks = "questionnaire_general_Remarks";
                public const string Setdatetext = "questionnaire_general_setdatetext";
                public const string Surname = "questionnaire_general_surname";
                public General()
                {
                }
            }

            /// <summary>
            /// Header labels for the caregiver, date and patient fields of a form.
            /// </summary>
            public sealed class Header
            {
                public const string Caregiver = "questionnaire_header_caregiver";
                public const string Date = "questionnaire_header_date";
                public const string Patient = "questionnaire_header_patient";

                public Header()
                {
                }
            }

            public sealed class Hw
            {
                public const string Title = "questionnaire_hw_title";
                public const string TitleShort = "questionnaire_hw_titleShort";
                public Hw()
                {
                }
            }

            public sealed class Mds
            {
                public Mds()
                {
                }

                /// <summary>
                /// Same V2/V3 split as Admin.Title, for example "questionnaire_mds_title_v2".
                /// </summary>
                public sealed class Title
                {
                    public const string V2 = "questionnaire_mds_title_v2";
                    public const string V3 = "questionnaire_mds_title_v3";
                    public Title()
                    {
                    }
                }

                public sealed class TitleShort
                {
                    public const string V2 = "questionnaire_mds_titleShort_v2";
                    public const string V3 = "questionnaire_mds_titleShort_v3";
                    public TitleShort()
                    {
                    }
                }

                public sealed class Validation
                {
                    public const string L1a = "questionnaire_mds_validation_l1a";
                    public const string L1b = "questionnaire_mds_validation_l1b";
                    public const string P1 = "questionnaire_mds_validation_p1";
                    public Validation()
                    {
                    }
                }
            }

            public sealed class Mh
            {
                public const string Title = "questionnaire_mh_title";
                public const string TitleShort = "questionnaire_mh_titleShort";

                public Mh()
                {
                }

                public sealed class Validation
                {
                    public const string A9 = "questionnaire_mh_validation_a9";
                    public const string B2 = "questionnaire_mh_validation_b2";
                    public Validation()
                    {
                    }
                }
            }

            /// <summary>
            /// Labels for the back, next and finish buttons of the form pager.
            /// </summary>
            public sealed class Pager
            {
                public const string Back = "questionnaire_pager_back";
                public const string Finish = "questionnaire_pager_finish";
                public const string Next = "questionnaire_pager_next";
                public Pager()
                {
                }
            }

            /// <summary>
            /// Validation keys shared by all forms, reached as Text.Questionnaire.Validation and
            /// separate from the per-form Validation classes above.
            /// </summary>
            public sealed class Validation
            {
                public const string Between = "questionnaire_validation_between";
                public const string Maxlength = "questionnaire_validation_maxlength";
                public const string Novalue = "questionnaire_validation_novalue";
                public Validation()
                {
                }
            }
        }

        /// <summary>
        /// Key for the search field hint.
        /// </summary>
        public sealed class Search
        {
            public const string Hint = "search_hint";
            public Search()
            {
            }
        }

        public sealed class Sync
        {
            public const string Cancel = "sync_cancel";
            public Sync()
            {
            }

            /// <summary>
            /// Keys for the download, upload and saving stage messages, with the Cancel key one
            /// level up in Text.Sync.
            /// </summary>
            public sealed class Message
            {
                public const string Download = "sync_message_download";
                public const string Saving = "sync_message_saving";
                public const string Upload = "sync_message_upload";
                public Message()
                {
                }
            }
        }
    }
}
