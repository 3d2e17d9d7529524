/*
 * Binding combiner that yields the first ValidationError found among its source steps, in step
 * order, so one target can show whichever of several error sources is set.
 */
using System;
using System.Collections.Generic;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Combiners;

namespace Prinonor.Questionnaire.MvvmCross.Validation
{
    public class ValidationErrorCombiner : MvxValueCombiner
    {
        public override Type SourceType(IEnumerable<IMvxSourceStep> steps)
        {
            return typeof(ValidationError);
        }

        public override bool TryGetValue(IEnumerable<IMvxSourceStep> steps,out object value)
        {
            foreach (IMvxSourceStep step in steps)
            {
                if (step.GetValue() is ValidationError error)
                {
                    value = error;
                    return true;
                }
            }
            // When no step holds an error, it still reports success with a null value, which
            // clears the displayed error.
            value = null;
            return true;
        }
    }
}
