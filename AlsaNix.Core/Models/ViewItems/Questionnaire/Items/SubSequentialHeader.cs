/*
 * A read-only entry holding a fixed number set at construction; Title is that number as text, so
 * 12 shows "12". It behaves like SequentialHeader but is a separate type.
 */
using Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class SubSequentialHeader : ImmutableQuestion
	{
		public SubSequentialHeader(int sequentialNumber, IQuestionnaireEntry parent) : base(parent) => SequentialNumber = sequentialNumber;

		public int SequentialNumber { get; }

		public string Title => SequentialNumber.ToString();
	}
}
