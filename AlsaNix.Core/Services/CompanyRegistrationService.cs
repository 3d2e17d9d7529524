/*
 * Resolves which backend a company's device should talk to and keeps that choice in the local
 * database. QueryBackendForCompany asks the registry over HTTP, StoreBackendLocally saves the
 * answer, and GetLocalBackend reads it back. The sync steps call GetLocalBackend to build each of
 * their URLs, so a backend must have been stored before a sync runs.
 */
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Mono;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Types.DeviceInfo;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services.Database;

namespace AlsaNix.Core.Services
{
    public class CompanyRegistrationService : ICompanyRegistrationService
    {
        /// <summary>
        /// The company id, then InfoServerUrlSuffix, then the device id are appended after this
        /// prefix.
        /// </summary>
        private const string InfoServerUrlPrefix = "https://registry.example:13999/index.php?backendurl&id=";
        private const string InfoServerUrlSuffix = "&deviceId=";

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly JsonHttpClient _httpClient;
        private readonly IDatabaseService _databaseService;

        [Preserve]
        public CompanyRegistrationService
        (IDeviceInfoProvider deviceInfoProvider,
            ITallevioHttpProvider httpClientProvider,
            IDatabaseService databaseService)
        {
            _deviceInfoProvider = deviceInfoProvider.NotNull();
            _httpClient = httpClientProvider.GetClient();
            _databaseService = databaseService.NotNull();
        }

        public Task<BackendData> QueryBackendForCompany(string companyId)
        {
            string uniqueDeviceToken = _deviceInfoProvider.UniqueDeviceId;

            // When ALSANIX_REGISTRY_URL is set, it replaces only the prefix and the id parts are
            // still appended, e.g. prefix + "42" + "&deviceId=" + token for company "42".
            string url = (System.Environment.GetEnvironmentVariable("ALSANIX_REGISTRY_URL") ?? InfoServerUrlPrefix) + companyId + InfoServerUrlSuffix + uniqueDeviceToken;

            return _httpClient.GetParsed<BackendData>(url);
        }

        public Task StoreBackendLocally(BackendData backend)
        {
            return _databaseService.RunInMainTransaction(c =>
            {
                return c.InsertOrReplaceAsync(new DbBackendData(backend));
            });
        }

        public async Task<BackendData> GetLocalBackend()
        {
            DbBackendData data = await _databaseService.RunInMainTransaction(c =>
            {
                // Looks up the stored row by primary key 0. A null result means nothing has been
                // stored, and the method then returns null instead of a BackendData.
                return c.FindAsync<DbBackendData>(0);
            });

            return data == null
                ? null
                : new BackendData()
                {
                    Id = data.BackendId,
                    Url = data.Url
                };
        }
    }
}
