/*
 * A read-only entry holding a fixed number set at construction; Title is that number as text, so 3
 * shows "3".
 */
using Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class SequentialHeader : ImmutableQuestion
	{
		public SequentialHeader(int sequentialNumber, IQuestionnaireEntry parent) : base(parent)  => SequentialNumber = sequentialNumber;

		public int SequentialNumber { get; }
		public string Title => SequentialNumber.ToString();
	}
}
