/*
 * Patient list row whose ids are int, narrower than the long ids on Patient.
 */
namespace AlsaNix.Core.Models.Database.Projections
{
    public class PatientListEntryProjection
    {

        public int SpitexId { get; set; }

        public int PatientId { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }
        
        /// <summary>
        /// Shows the patient number, not SpitexId: Lastname "A", Firstname "B" and PatientId 5 give
        /// "A, B (5)".
        /// </summary>
        public string DisplayName => $"{Lastname}, {Firstname} ({PatientId})";
    }
}
