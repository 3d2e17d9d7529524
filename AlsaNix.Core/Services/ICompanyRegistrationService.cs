/*
 * Looks up a company's backend by company id and reads or stores the chosen backend locally.
 */
using System.Threading.Tasks;
using Prinonor.Common.Net.Http;
using AlsaNix.Core.Models.Network;

namespace AlsaNix.Core.Services
{
	public interface ICompanyRegistrationService
	{
		Task<BackendData> QueryBackendForCompany(string companyId);
		Task<BackendData> GetLocalBackend();
		Task StoreBackendLocally(BackendData backend);
	}
}
