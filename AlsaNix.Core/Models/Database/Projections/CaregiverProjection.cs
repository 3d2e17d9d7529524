/*
 * Caregiver row with patient id, names and a birth date kept as unparsed text.
 */
namespace AlsaNix.Core.Models.Database.Projections
{
    public class CaregiverProjection
    {
        public long PatientId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
        
        public string BirthDate { get; set; }
    }
}
