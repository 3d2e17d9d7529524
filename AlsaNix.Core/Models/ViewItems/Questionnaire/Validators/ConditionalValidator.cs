/*
 * Wraps another validator and runs it only while a condition delegate returns true; otherwise
 * every value is reported as valid.
 */
using System;
using Prinonor.Common;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
	public class ConditionalValidator<TValue> : IValueValidator<TValue>
	{
		public ConditionalValidator(IValueValidator<TValue> validator, Func<bool> condition)
		{
			Validator = validator;
			Condition = condition;
		}

		public IValueValidator<TValue> Validator { get; }
		public Func<bool> Condition { get; }

		public ValidationError Validate(TValue value)
		{
			// The condition is evaluated on every call, so the outcome reflects state at the
			// moment of validation, not at construction.
			if (!Condition())
				return null;

			return Validator.Validate(value);
		}
	}
}
