/*
 * Checks one value; returning null means the value passes.
 */
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    public interface IValueValidator<TValue>
    {
        ValidationError Validate(TValue value);
    }
}
