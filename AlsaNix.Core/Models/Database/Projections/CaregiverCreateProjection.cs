/*
 * Property bag of caregiver fields keyed to a patient. BirthDate is a DateTime here, while
 * CaregiverProjection and ContactPerson keep birth dates as strings.
 */
using System;

namespace AlsaNix.Core.Models.Database.Projections
{
    public class CaregiverCreateProjection
    {
        public long PatientId { get; set; }
        
        public string FirstName { get; set; }
        
        public string LastName { get; set; }
        
        public DateTime BirthDate { get; set; }
        
        public string CivilState { get; set; }
        
        public string Relationship { get; set; }
        
        public string Cohabitant { get; set; }
        
        public string Profession { get; set; }
    }
}
