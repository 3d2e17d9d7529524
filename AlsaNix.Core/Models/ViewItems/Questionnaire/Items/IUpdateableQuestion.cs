/*
 * Question items that take their value from a TallevioQuestionnaire and react to its changes.
 */
using Prinonor.Common.Debugging;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public interface IUpdateableQuestion
	{
		void SetValue(TallevioQuestionnaire questionnaire);
		void NotifyChange(TallevioQuestionnaire questionnaire);
	}
}
