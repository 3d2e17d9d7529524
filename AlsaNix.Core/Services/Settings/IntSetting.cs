/*
 * Integer setting that reads its stored text as an int, falling back to its default when that text
 * is not a valid int.
 */
namespace AlsaNix.Core.Services.Settings
{
    public class IntSetting : Setting
    {
        public IntSetting(string key, int defaultValue = 0) : base(key, defaultValue)
        {

        }

        internal override object Get(string value)
        {
            // Null, empty, non-numeric or out-of-range text such as "abc" or "99999999999" returns
            // Default instead of throwing.
            return int.TryParse(value, out int result) ? result : Default;
        }
    }
}
