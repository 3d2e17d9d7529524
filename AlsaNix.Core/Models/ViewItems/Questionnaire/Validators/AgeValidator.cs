/*
 * Checks a date of birth against a minimum age in whole years, measured up to a date from an
 * injectable provider, which defaults to today. A null date passes or fails depending on
 * allowNull.
 */
using System;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
	public class AgeValidator : IValueValidator<DateTime?>
	{
		private readonly int _ageWarning;
		private readonly bool _allowNull;
		private readonly Func<DateTime> _dateProvider;
		private readonly string _key;

		public AgeValidator(int ageWarning, bool allowNull, Func<DateTime> dateProvider = null, string key = null)
		{
			_ageWarning = ageWarning;
			_allowNull = allowNull;
			_dateProvider = dateProvider ?? (() => DateTime.Today);
			_key = key ?? "questionnaire_validation_between";
		}

		public ValidationError Validate(DateTime? value)
		{
			if (value.HasValue)
			{
				var age = GetAge(value.Value);
				// An age below the limit gives an error carrying the limit; an age equal to it
				// passes.
				if (age < _ageWarning)
					return new ValidationError(_key, _ageWarning);
			}

			else if (!_allowNull)
			{
				// A null value fails only when nulls are not allowed.
				return new ValidationError("questionnaire_validation_novalue");
			}


			return null;
		}

		private int GetAge(DateTime dateOfBirth)
		{
			var today = _dateProvider();

			// Dates are packed as yyyyMMdd integers, and integer division of their difference by
			// 10000 gives completed years. For example, 20240315 − 20060316 = 179999, and /10000 =
			// 17, because the birthday is still a day away. The next day gives 180000, which is
			// 18.
			var todayAsInt = (((today.Year * 100) + today.Month) * 100) + today.Day;
			var birthdayAsInt = (((dateOfBirth.Year * 100) + dateOfBirth.Month) * 100) + dateOfBirth.Day;
			var difference = todayAsInt - birthdayAsInt;
			return difference / 10000;
		}
	}
}
