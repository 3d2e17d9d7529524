/*
 * Text question whose parser treats null or blank input as a valid empty answer and hands anything
 * else to float.TryParse, which reads the text using the current culture.
 */
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    public class FloatParsingQuestion: BaseParsingQuestion<string,float?>
    {
        public FloatParsingQuestion(IQuestionnaireEntry parent, string errorKey,string initialValue=null) : base(parent,Parser(),errorKey,initialValue)
        {}
        
        private static ValueParser Parser()
        {
            bool parseNullableFloat(string value, out float? parsedNullable)
            {
                // Example: "   " gives null and true; "3.5" gives 3.5 where the culture uses a dot
                // decimal separator; "abc" gives null and false, which raises the parse error.
                if (value != null && !string.IsNullOrWhiteSpace(value))
                {
                    if (float.TryParse(value, out float parsed))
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
                parsedNullable = null;
                return true;
            }
            return parseNullableFloat;
        }
    }
}
