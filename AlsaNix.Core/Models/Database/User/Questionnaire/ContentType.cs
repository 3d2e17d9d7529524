/*
 * Questionnaire content kinds with implicit values from 0 in order, so inserting a member
 * renumbers every later one.
 */
namespace AlsaNix.Core.Models.Database.User.Questionnaire
{
	public enum ContentType
	{
		Raster,
		RasterAndText,
		Date,
		Text,
		DateAndText,
		SingleDigitInteger,
		Float,
		Unknown,
		Empty,
		Longtext,
		Datetime,
		//Messbereich
		Range,
		RangeAndText,
		Cm,
		Kg,
		RasterInhaltMismatch,
		IntAndText
	}
}
