/*
 * Loads a patient's caregivers, creates a caregiver that returns an int, and fetches one by
 * contact person id.
 */
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database.Projections;

namespace AlsaNix.Core.Services.Caregiver
{
	public interface ICaregiverService
	{
		Task<CaregiverEntryProjection[]> LoadCaregivers(long patientId);
		Task<int> CreateCaregiver(CaregiverCreateProjection newCaregiver);
		Task<CaregiverProjection> GetCaregiver(int contactPersonId);
	}
}
