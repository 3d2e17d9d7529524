namespace AlsaNix.Core.Models.Database.User.Questionnaire
{
	public static class QuestionType
	{
		public const int ShortFreeText = 0;
		public const int Integer = 1;
		public const int FloatingPoint = 2;
		public const int TextInput = 3;
		public const int Checkbox = 4;

		//Use this for all text output fields
		public static readonly int? TextOutput = null;
	}
}
