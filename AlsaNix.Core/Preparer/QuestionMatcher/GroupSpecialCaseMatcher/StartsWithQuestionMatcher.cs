/*
 * Matches a questionnaire question when its Item text starts with a given prefix, ignoring case,
 * and, if an ICode prefix was supplied, its ICode must also start with that prefix.
 */
using System;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher.GroupSpecialCaseMatcher
{
    internal class StartsWithQuestionMatcher : IQuestionMatcher
    {
        private readonly string itemText;
        private readonly string icodeText;

        public StartsWithQuestionMatcher(string itemText, string icodeText)
        {
            this.itemText = itemText;
            this.icodeText = icodeText;
        }

        /// <summary>
        /// Leaves icodeText null, so Matches tests only the Item prefix.
        /// </summary>
        public StartsWithQuestionMatcher(string itemText)
            : this(itemText, null)
        {
        }
        public bool Matches(Question rawQuestion)
        {
            // Both prefixes must hold; for example, itemText "ab" with icodeText "x" matches Item
            // "ABC" only if ICode also starts with "x" or "X".
            if (icodeText != null)
            {
                return
                    rawQuestion.Item.StartsWith(itemText, StringComparison.OrdinalIgnoreCase) &&
                    rawQuestion.ICode.StartsWith(icodeText, StringComparison.OrdinalIgnoreCase);
            }

            return rawQuestion.Item.StartsWith(itemText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// With a null icodeText, nothing follows the final "starting with".
        /// </summary>
        public override string ToString() => GetType().Name + ": Item starting with " + itemText + ", Icode starting with " + icodeText;
    }
}
