/*
 * Maps a questionnaire type and version to the translation key of its full or short title. Version
 * 3 selects the v3 keys and every other version the v2 keys. Hw and Mh use the same key in both
 * versions, and any type outside the four listed throws InvalidEnumArgumentException.
 */
using AlsaNix.Core.Services.Questionnaire;
using System.ComponentModel;

namespace AlsaNix.Core.ViewModels.Questionnare
{
    public static class QuestionnaireTitle
    {
        public static string GetTranslationKey(QuestionnaireType type, int version)
        {
            // Only 3 is matched, so versions 1, 2 or 4 all fall back to the v2 titles.
            return version switch
            {
                3 => GetQuestionnaireTitleV3(type),
                _ => GetQuestionnaireTitleV2(type),
            };
        }

        /// <summary>
        /// Same version rule as GetTranslationKey, applied to the short title keys.
        /// </summary>
        public static string GetShortTranslationKey(QuestionnaireType type, int version)
        {
            return version switch
            {
                3 => GetQuestionnaireTitleShortV3(type),
                _ => GetQuestionnaireTitleShortV2(type),
            };
        }


        /// <summary>
        /// Admin and Mds have versioned keys here, while the Hw and Mh keys carry no version suffix
        /// and are shared with the v3 table.
        /// </summary>
        private static string GetQuestionnaireTitleV2(QuestionnaireType type)
        {
            return type switch
            {
                QuestionnaireType.Admin => "questionnaire_admin_title_v2",
                QuestionnaireType.Mds => "questionnaire_mds_title_v2",
                QuestionnaireType.Hw => "questionnaire_hw_title",
                QuestionnaireType.Mh => "questionnaire_mh_title",
                _ => throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType))
            };
        }

        private static string GetQuestionnaireTitleV3(QuestionnaireType type)
        {
            return type switch
            {
                QuestionnaireType.Admin => "questionnaire_admin_title_v3",
                QuestionnaireType.Mds => "questionnaire_mds_title_v3",
                QuestionnaireType.Hw => "questionnaire_hw_title",
                QuestionnaireType.Mh => "questionnaire_mh_title",
                _ => throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType))
            };
        }

        /// <summary>
        /// Short-title counterpart of the v2 table, using the titleShort keys.
        /// </summary>
        private static string GetQuestionnaireTitleShortV2(QuestionnaireType type)
        {
            return type switch
            {
                QuestionnaireType.Admin => "questionnaire_admin_titleShort_v2",
                QuestionnaireType.Mds => "questionnaire_mds_titleShort_v2",
                QuestionnaireType.Hw => "questionnaire_hw_titleShort",
                QuestionnaireType.Mh => "questionnaire_mh_titleShort",
                _ => throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType))
            };
        }

        /// <summary>
        /// Short-title counterpart of the v3 table; a type not listed throws, as in the other three
        /// tables.
        /// </summary>
        private static string GetQuestionnaireTitleShortV3(QuestionnaireType type)
        {
            return type switch
            {
                QuestionnaireType.Admin => "questionnaire_admin_titleShort_v3",
                QuestionnaireType.Mds => "questionnaire_mds_titleShort_v3",
                QuestionnaireType.Hw => "questionnaire_hw_titleShort",
                QuestionnaireType.Mh => "questionnaire_mh_titleShort",
                _ => throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType))
            };
        }
    }
}
