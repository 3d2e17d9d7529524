using System;

namespace AlsaNix.Core
{
    /// <summary>
    /// Values shared across the app, such as formats, ids and network headers.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Schedule format for 2-digit day, 1- or 2-digit month, 4-digit year.
        /// </summary>
        public const string TallevioDateFormat = "dd.M.yyyy";
        /// <summary>
        /// Schedule format for 2-digit day, 1- or 2-digit month, 4-digit year;
        /// 2x 2-digit for time (24-hour style).
        /// </summary>
        public const string TallevioDateTimeFormat = "dd.M.yyyy HH:mm";

        /// <summary>
        /// Id of the Mobile App.
        /// </summary>
        public const string AppId = "ALSANIX-Mobile";

        /// <summary>
        /// Printable name of the application.
        /// </summary>
        public const string AppName = "TALLEVIO® FORMS Mobile";

        /// <summary>
        /// Fixed values used when creating and saving questionnaires.
        /// </summary>
        public static class Questionnaire
        {
            /// <summary>
            /// ID of the Erst-Assessment type in the database.
            /// </summary>
            public const int AssessmentIdForFirstAssessment = 1;

            /// <summary>
            /// Delay-Intervall until the Data is saved.
            /// </summary>
            public static readonly TimeSpan SaveDelay = TimeSpan.FromSeconds(1);

            /// <summary>
            /// For all items that are starting with the family-ending, we show the detailed definition.
            /// </summary>
            public const string ItemEndingForDetailedDefinition = "I";

            /// <summary>
            /// Max Value of Charackters in the DetailedDefinition Property of the question
            /// </summary>
            public const int DetailedDefinitionMaxLength = 255;

            /// <summary>
            /// The ZERO that must not be removed.
            /// </summary>
            public const int StubQuestionId = 0;
        }

        /// <summary>
        /// Type of filling out the questionnaire.
        /// </summary>
        public enum AssessmentType
        {
            /// <summary>
            /// The first Assessment.
            /// </summary>
            ErstAssessment = 1,

            /// <summary>
            /// An correction Assessment.
            /// </summary>
            KorrekturAssessment = 2,

            /// <summary>
            ///  An Assessment of the significant status changes.
            /// </summary>
            SignifikanteStatusaenderung = 3,

            /// <summary>
            /// The re assessment.
            /// </summary>
            ReAssessment = 4,

            /// <summary>
            /// The leave assessment.
            /// </summary>
            AustrittsAssessment = 5,

            /// <summary>
            /// An other Assessment.
            /// </summary>
            Andere = 6,
        };

        /// <summary>
        /// Settings for patient search.
        /// </summary>
        public static class PatientSearch
        {
            /// <summary>
            /// The minimal waiting time, between each search call.
            /// </summary>
            public static readonly TimeSpan SearchDelay = TimeSpan.FromMilliseconds(100);
        }

        /// <summary>
        /// Header that are used in the network:
        /// </summary>
        public static class Network
        {
            /// <summary>
            /// The different Header Values.
            /// </summary>
            public static class HeaderValues
            {
                /// <summary>
                /// Builds the Authorization header value, for example for token abc: Accesstoken
                /// token="abc". The token is inserted as is, with no escaping.
                /// </summary>
                public static string AuthValue(string accessToken) => $"Accesstoken token=\"{accessToken}\"";

            }

            /// <summary>
            /// The different HeaderKeys.
            /// </summary>
            public static class Header
            {
                /// <summary>
                /// Key of the Header saving the device id.
                /// </summary>
                public const string DeviceId = "X-TALLEVIO-Device-ID";

                /// <summary>
                /// Key of the Header saving the app version.
                /// </summary>
                public const string AppVersion = "X-TALLEVIO-AppVersion";

                /// <summary>
                /// Key of the Header saving the authorization.
                /// </summary>
                public const string Authorization = "Authorization";
            }
        }
    }
}
