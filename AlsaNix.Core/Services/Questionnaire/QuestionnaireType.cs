/*
 * Questionnaire kinds, with implicit values starting at 0.
 */
namespace AlsaNix.Core.Services.Questionnaire
{
	public enum QuestionnaireType
    {
        Admin, 
        Mds,
        Hw,
        Mh,
    }
}
