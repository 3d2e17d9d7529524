/*
 * Creates one JSON HTTP client at construction and hands that same instance to every caller of
 * GetClient. The underlying client asks for JSON responses and sends the device id and app version
 * as default headers. Its timeout is taken from the app settings once they have loaded.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Mono;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Types.DeviceInfo;
using AlsaNix.Core.Services.Settings;

namespace AlsaNix.Core.Services
{
    public class TallevioHttpProvider : ITallevioHttpProvider
    {
        private const string TypeJson = "application/json";
        public readonly JsonHttpClient _httpClient;
        
        [Preserve]
        public TallevioHttpProvider(IDeviceInfoProvider deviceInfoProvider,
            HttpClientProvider httpClientProvider,
            IAppSettingsService appSettingsService)
        {
            SimpleContracts.RequiresNotNull(deviceInfoProvider);
            SimpleContracts.RequiresNotNull(httpClientProvider);

            HttpClient client = httpClientProvider.CreateClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(TypeJson));
            AddAttributesToHeader(client, deviceInfoProvider);
            // Not awaited: the constructor returns before the timeout setting is read, and the
            // timeout is applied whenever that task completes.
            SetTimeOut(appSettingsService, client).FireAndForget();
            _httpClient = new JsonHttpClient(null, client);
        }

        private async Task SetTimeOut(IAppSettingsService appSettingsService, HttpClient httpClient)
        {
            httpClient.Timeout = await appSettingsService.NetworkTimeout();
        }

        public JsonHttpClient GetClient()
        {
            return _httpClient;
        }

        private void AddAttributesToHeader(HttpClient client, IDeviceInfoProvider deviceInfoProvider)
        {
            var deviceId = deviceInfoProvider.UniqueDeviceId;
            var appversion = deviceInfoProvider.Version.ToString();

            // Default headers are sent with every request made through this client, which includes
            // the registry query and the sync calls.
            client.DefaultRequestHeaders.Add(Constants.Network.Header.DeviceId, deviceId);
            client.DefaultRequestHeaders.Add(Constants.Network.Header.AppVersion, appversion);
        }
    }
}
