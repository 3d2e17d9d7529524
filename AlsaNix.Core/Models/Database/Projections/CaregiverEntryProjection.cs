/*
 * Query result for one caregiver, with a display label built from its fields.
 */
namespace AlsaNix.Core.Models.Database.Projections
{
    public class CaregiverEntryProjection
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// For Id 7 this formats as "Last, First (7)"; null names show as empty text.
        /// </summary>
        public string DisplayName => $"{LastName}, {FirstName} ({Id})";
    }
}
