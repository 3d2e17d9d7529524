/*
 * Checks that a nullable int lies in the inclusive range from min to max. A flag decides whether
 * null is allowed.
 */
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
	public class BetweenValidator : IValueValidator<int?>
	{
		private readonly int _min;
		private readonly int _max;
		private readonly bool _allowNull;
		private readonly string _key;

		public BetweenValidator(int min, int max, bool allowNull, string key = null)
		{
			_min = min;
			_max = max;
			_allowNull = allowNull;
			_key = key ?? "questionnaire_validation_between";
		}

		public ValidationError Validate(int? value)
		{
			if (value.HasValue)
			{
				var needle = value.Value;
				// Both ends are inclusive: with min 1 and max 10, the values 1 and 10 pass, while
				// 0 and 11 fail with an error carrying both bounds.
				if (needle < _min || needle > _max)
					return new ValidationError(_key, _min, _max);
			}

			else if (!_allowNull)
			{
				// A missing value is an error unless allowNull is set.
				return new ValidationError("questionnaire_validation_novalue");
			}


			return null;
		}
	}
}
