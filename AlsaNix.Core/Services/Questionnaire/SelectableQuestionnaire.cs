/*
 * Plain data holder pairing a questionnaire type with its state and version.
 */
using AlsaNix.Core.Models.Database.Projections;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class SelectableQuestionnaire
	{
		public QuestionnaireType Type { get; set; }
		
		public QuestionnaireState State { get; set; }

		public int Version { get; set; }
	}
}
