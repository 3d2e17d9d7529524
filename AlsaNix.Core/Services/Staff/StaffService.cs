/*
 * Authenticates staff against a backend or, without internet, against locally stored credentials,
 * and tracks the logged-in member together with that member's own database connection.
 * Authenticate returns a DbActiveStaff row but records nothing as current; Login must then persist
 * the row in the main database and open the user connection. The current member is loaded lazily
 * from the main database on first access. Online authentication also copies retention, timeout and
 * full-sync values from the response into the app settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Exceptions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Models.Network.Auth;
using AlsaNix.Core.Services.Database;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Settings;
using Xamarin.Essentials;

namespace AlsaNix.Core.Services.Staff
{
    public class StaffService : IStaffService
    {
        private const string AuthUrl = "auth";
        private const string CheckUserUrl = "auth&check_user";

        private readonly JsonHttpClient _httpClient;
        private readonly IDatabaseService _databaseService;
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private readonly IPasswordService _passwordService;
        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// Null means not yet loaded from the database; an empty ActiveStaff means loaded with
        /// nobody logged in.
        /// </summary>
        private ActiveStaff _activeStaff;

        public StaffService(ITallevioHttpProvider tallevioHttpProvider, IDatabaseService databaseService, ICompanyRegistrationService companyRegistrationService, IPasswordService passwordService, IAppSettingsService appSettingsService)
        {
            _httpClient = tallevioHttpProvider.GetClient();
            _databaseService = databaseService.NotNull(nameof(databaseService));
            _companyRegistrationService = companyRegistrationService.NotNull(nameof(companyRegistrationService));
            _passwordService = passwordService.NotNull(nameof(passwordService));
            _appSettingsService = appSettingsService;
        }

        public async Task<bool> CheckForStaff(Models.Network.BackendData backend, string staffId)
        {
            var url = backend.Url + "?" + ServiceConstants.BackendUrlSegment + CheckUserUrl;
            var request = new UserExistsRequest {UserId = staffId};

            var response = await _httpClient.PostParsed<UserExistsResponse>(url, request).AnyContext();

            return response.UserExists;
        }

        public async Task<DbActiveStaff> AuthenticateOnline(string staffId, string password)
        {
            var backend = await _companyRegistrationService.GetLocalBackend().AnyContext();
            var url = backend.Url + "?" + ServiceConstants.BackendUrlSegment + AuthUrl;
            var request = new AuthRequest()
            {
                UserId = staffId,
                Password = password
            };

            var response = await _httpClient.PostParsed<AuthResponse>(url, request).AnyContext();

            // Settings from the response are saved before the row is built; the row itself is not
            // stored here, only by Login.
            await SaveSettings(response).AnyContext();
            return AuthResponseToDbActiveStuff(response, staffId);
        }

        private DbActiveStaff AuthResponseToDbActiveStuff(AuthResponse response, string staffId)
        {
            // long.Parse throws for a non-numeric staff id, after the settings have already been
            // written.
            return new DbActiveStaff
            {
                DisplayName = response.Displayname,
                AccessToken = response.Accesstoken,
                LastLogin = DateTime.Now,
                StaffId = long.Parse(staffId)
            };
        }

        public Task<DbActiveStaff> AuthenticateOffline(string staffId, string password)
        {
            // A failed password check throws from this call itself rather than through the
            // returned task; on success FindAsync yields null when no row for the id exists.
            if(_passwordService.CheckPasswordAndStaffId(password, staffId))
            {
                return _databaseService.RunInMainTransaction(conn => conn.FindAsync<DbActiveStaff>(staffId));
            }
            throw new OfflineLoginFailedException("could not load active staff from db");
        }


        public Task<DbActiveStaff> Authenticate(string staffId, string password)
        {
            // Only full internet access goes online; any other network state, including
            // constrained access, uses the offline check.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return AuthenticateOnline(staffId, password);
            }
            else
            {
                return AuthenticateOffline(staffId, password);
            }
        }

        public async Task Login(DbActiveStaff activeStaff)
        {
            var id = activeStaff.StaffId;

            // True when nobody is cached or a different staff id is cached: the previous user is
            // logged out and the new row is upserted. Logging in again as the same id skips both,
            // leaving the stored row unchanged.
            if (!(_activeStaff?.StaffId == id))
            {
                await Logout().AnyContext();
                await _databaseService.RunInMainTransaction(c => StoreActiveStaff(c, activeStaff)).AnyContext();
            }

            var connection = await _databaseService.UserConnection(id).AnyContext();
            _activeStaff = new ActiveStaff(id, activeStaff.DisplayName, activeStaff.AccessToken, connection);
        }

        private Task StoreActiveStaff(SQLiteAsyncConnectionExt connection, DbActiveStaff activeStaff)
        {
            return connection.InsertOrReplaceAsync(activeStaff);
        }

        public async Task Logout()
        {
            // Nothing happens when no valid staff is cached. Replacing with an empty ActiveStaff
            // rather than null keeps EnsureActiveStaff from reloading the stored staff on the next
            // access.
            if (_activeStaff?.IsValid ?? false)
            {
                // dispose connection
                await _databaseService.CloseUserConnection(_activeStaff.StaffId.Value).AnyContext();
                _activeStaff = new ActiveStaff();

            }
        }

        public async Task<ActiveStaff> GetCurrentUser()
        {
            await EnsureActiveStaff().AnyContext();
            if (_activeStaff?.IsValid != true)
                throw new NoUserLoggedInException();
            return _activeStaff;
        }

        /// <summary>
        /// After EnsureActiveStaff the result is never null but can be an empty, invalid
        /// ActiveStaff, so callers check IsValid.
        /// </summary>
        public async Task<ActiveStaff?> TryGetCurrentUser()
        {
            await EnsureActiveStaff().AnyContext();
            return _activeStaff;
        }

        private async Task EnsureActiveStaff()
        {
            // Because the cache is never null afterwards, the lookup runs at most once per service
            // instance; when the query finds a row, that member's user connection is opened and
            // cached.
            if (_activeStaff == null)
            {
                var query = new ActiveStaffQuery();
                var lastLoggedIn = await _databaseService.RunInMainTransaction(c => query.Execute(c)).AnyContext();
                if(lastLoggedIn != null)
                {
                    var connection = await _databaseService.UserConnection(lastLoggedIn.StaffId).AnyContext();
                    _activeStaff = new ActiveStaff(lastLoggedIn.StaffId, lastLoggedIn.DisplayName, lastLoggedIn.AccessToken, connection);
                }
                else
                {
                    _activeStaff = new ActiveStaff();
                }
            }
        }

        public async Task<Personal> GetStaffById(long id)
        {
            // Reads from the current user's own database, so it throws NoUserLoggedInException
            // when nobody is logged in; GetAsync also does not return null for a missing id.
            return await (await GetCurrentUser()).Connection.RunInTransaction(conn => conn.GetAsync<Personal>(id));
        }

        public Task<Dictionary<long, DbActiveStaff>> LoadLoginData()
        {
            return _databaseService.RunInMainTransaction(LoadLoginDataInternal);
        }

        private async Task<Dictionary<long, DbActiveStaff>> LoadLoginDataInternal(SQLiteAsyncConnectionExt connection)
        {
            var staffs = await connection.Table<DbActiveStaff>().ToListAsync().AnyContext();
            // ToDictionary throws if two rows share a StaffId.
            return staffs.ToDictionary(item => item.StaffId);
        }

        /// <summary>
        /// Each value is written in its own transaction one after another, so a failure midway
        /// keeps the earlier values.
        /// </summary>
        private async Task SaveSettings(AuthResponse auth)
        {
            //Setting logretaintimespan
            await _appSettingsService.SetLogRetainTimespan(auth.LogRetainTimespan).AnyContext();
            //Setting TimeoutSettings
            await _appSettingsService.SetNetworkTimeout(auth.NetworkTimeout).AnyContext();
            //Setting Setup.RequireFullsync
            await _appSettingsService.SetRequireFullSync(auth.Rmforcefullsync).AnyContext();
        }

    }
}
