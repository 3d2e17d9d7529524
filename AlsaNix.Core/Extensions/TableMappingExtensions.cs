/*
 * Returns the SQLite column name mapped to a property; an unmapped name makes the lookup return
 * null, and the Name access then throws.
 */
using SQLite;

namespace AlsaNix.Core.Extensions
{
    public static class TableMappingExtensions
    {
        public static string PropertyToColumnName(this TableMapping mapping, string propertyName)
        {
            return mapping.FindColumnWithPropertyName(propertyName).Name;
        }
    }
}
