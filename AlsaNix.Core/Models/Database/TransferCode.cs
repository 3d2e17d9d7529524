/*
 * Codtr strings in two sets whose values overlap, so a code is read by its set: "1" is Update in
 * Normal but Complete in Questionnaire, and "4" means ready to sync in both.
 */
namespace AlsaNix.Core.Models.Database
{
	public static class TransferCode
	{
		public static class Normal
		{
			public const string Insert = "2";
			public const string Update = "1";
			public const string Delete = "3";
			public const string CompleteAndReadyToSync = "4";
		}
		
		public static class Questionnaire
		{
			public const string Locked = "0";
			public const string Complete = "1";
			public const string Editing = "2";
			public const string CompleteAndReadyToSync = "4";
		}
	}
}
