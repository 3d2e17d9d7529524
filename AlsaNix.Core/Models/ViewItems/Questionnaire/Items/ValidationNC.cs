/*
 * Holds a field's current validation error as a notifying value and re-runs the validators on each
 * change of the field, but only if validators were supplied.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class ValidationNc<T> : NotifyChange<ValidationError>, INC<ValidationError>
	{
		private readonly List<IValueValidator<T>> _validators;
		private readonly INC<T> _field;

		public ValidationNc(INC<T> field, List<IValueValidator<T>> validators)
		{
			// With null or empty validators there is no subscription, so Value stays at its
			// default until Validate is called.
			if (validators?.Count > 0)
				field.Changed += Field_Changed;

			_validators = validators;
			_field = field;
		}

		private void Field_Changed(object sender, System.EventArgs e)
			=> Validate();

		/// <summary>
		/// FirstOrDefault stops at the first non-null error, so validators after it are not run.
		/// </summary>
		public void Validate()
		{
			// Value is the first error of the validators in order. Null or empty validators give
			// null.
			Value = _validators?.Select(v => v.Validate(_field.Value)).FirstOrDefault(error => error != null);
		}
	}


}
