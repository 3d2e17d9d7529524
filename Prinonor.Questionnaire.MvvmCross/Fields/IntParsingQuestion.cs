/*
 * Text question whose parser treats null or blank input as a valid empty answer and otherwise
 * requires int.TryParse to succeed.
 */
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    public class IntParsingQuestion: BaseParsingQuestion<string,int?>
    {
        public IntParsingQuestion(IQuestionnaireEntry parent, string errorKey,string initialValue=null) : base(parent,Parser(),errorKey,initialValue)
        {}
        
        private static ValueParser Parser()
        {
            bool parseNullableInt(string value, out int? parsedNullable)
            {
                if (value != null && !string.IsNullOrWhiteSpace(value))
                {
                    // Example: "42" gives 42; "4.2" and "99999999999", which overflows Int32, both
                    // fail and give null with false.
                    if (int.TryParse(value, out int parsed))
                    {
                        parsedNullable = parsed;
                        return true;
                    }
                    else
                    {
                        parsedNullable = null;
                        return false;
                    }
                }
                // Blank input counts as a successful parse to null, so whether an empty answer is
                // allowed is left to the validators.
                parsedNullable = null;
                return true;
            }
            return parseNullableInt;
        }
    }
}
