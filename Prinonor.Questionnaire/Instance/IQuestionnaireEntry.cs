/*
 * Contract for a node in a questionnaire tree: change notification, validation and flattening of
 * the nodes beneath it.
 */
using System;
using System.Collections.Generic;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.Instance
{
    public interface IQuestionnaireEntry
    {
        event EventHandler OnContentChanged;
        IEnumerable<QuestionValidationError> Validate();
        void ValidateSelf();
        IEnumerable<IQuestionnaireEntry> Iterate();
        void TriggerChangedEvent();
    }
}
