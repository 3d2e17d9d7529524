/*
 * Float version of the inclusive range check, with the same default message key and the same null
 * handling as the int version.
 */
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
	public class BetweenValidatorFloat : IValueValidator<float?>
	{
		private readonly float _min;
		private readonly float _max;
		private readonly bool _allowNull;
		private readonly string _key;

		public BetweenValidatorFloat(float min, float max, bool allowNull, string key = null)
		{
			_min = min;
			_max = max;
			_allowNull = allowNull;
			_key = key ?? "questionnaire_validation_between";
		}

		public ValidationError Validate(float? value)
		{
			if (value.HasValue)
			{
				var needle = value.Value;
				// Bounds are inclusive, so a range from 0.5 to 2.5 accepts 2.5 but not 2.51. NaN
				// compares false both ways and so passes this test.
				if (needle < _min || needle > _max)
					return new ValidationError(_key, _min, _max);
			}
			else if (!_allowNull)
			{
				return new ValidationError("questionnaire_validation_novalue");
			}


			return null;
		}
	}
}
