/*
 * Checks app settings, the staff database connections, log cleanup, password storage, the crypt
 * service and offline login on AppFixture. The settings test compares the defaults read before any
 * value is stored with the values read back after the setters run. The connection test opens one
 * staff database and then asks for another whose connection is already set up. Offline login
 * switches Connectivity off around its calls and restores it in a finally block.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Services;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using AlsaNix.Core.Exceptions;
using AlsaNix.Core.Services.Database;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;
using Xamarin.Essentials;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class SettingsAndLoginTests
	{
		[Fact]
		public async Task AppSettings_GiveDefaultsUntilAValueIsStored()
		{
			using var app = new AppFixture();
			var settings = app.Get<IAppSettingsService>();

			// The defaults are seven days of logs, a full sync required, a first start, counter 1
			// and a network timeout of 1000 seconds.
			Assert.Equal(TimeSpan.FromDays(7), await settings.LogRetainTimespan());
			Assert.True(await settings.RequireFullSync());
			Assert.True(await settings.IsFirstAppStart());
			Assert.Equal(1, await settings.GetAbklaerungsIdCounter());
			Assert.Equal(TimeSpan.FromSeconds(1000), await settings.NetworkTimeout());

			// The setters take plain numbers, which read back as days and seconds.
			await settings.SetLogRetainTimespan(3);
			await settings.SetRequireFullSync(false);
			await settings.SetIsFirstAppStart(false);
			await settings.SetLastAbklaerungsCounter(42);
			await settings.SetNetworkTimeout(30);

			Assert.Equal(TimeSpan.FromDays(3), await settings.LogRetainTimespan());
			Assert.False(await settings.RequireFullSync());
			Assert.False(await settings.IsFirstAppStart());
			Assert.Equal(42, await settings.GetAbklaerungsIdCounter());
			Assert.Equal(TimeSpan.FromSeconds(30), await settings.NetworkTimeout());
		}

		[Fact]
		public async Task UserConnection_IsTheRequestedStaffMembersAlsoWhenItsDatabaseIsAlreadyOpen()
		{
			using var app = new AppFixture();
			var database = app.Get<IDatabaseService>();
			await database.UserConnection(7);

			// Sets up the connection for staff 8 directly, so UserConnection(8) must reuse it
			// rather than return the connection of staff 7 that was opened first.
			var open = app.Get<IDatabaseConnectionService>().SetupConnection("8");

			Assert.Same(open, (await database.UserConnection(8)).Connection);
		}

		[Fact]
		public async Task CleanupLogs_DeletesOnlyEntriesOlderThanTheRetainTimespan()
		{
			using var app = new AppFixture();
			var settings = app.Get<IAppSettingsService>();
			var database = app.Get<IDatabaseService>();
			await settings.SetLogRetainTimespan(2);
			// With a two-day span, the entry three days old is past it and the entry one day old
			// is within it.
			await database.RunInMainTransaction(c => c.InsertAsync(new SqlLogEntry { Message = "old", Timestamp = DateTime.Now.AddDays(-3) }));
			await database.RunInMainTransaction(c => c.InsertAsync(new SqlLogEntry { Message = "recent", Timestamp = DateTime.Now.AddDays(-1) }));

			await settings.CleanupLogs();

			var left = await database.RunInMainTransaction(c => c.Table<SqlLogEntry>().ToListAsync());
			Assert.Equal(new[] { "recent" }, left.Select(e => e.Message));
		}

		[Fact]
		public void StoredPassword_MatchesOnlyWithItsStaffId()
		{
			using var app = new AppFixture();
			var passwords = app.Get<IPasswordService>();
			// No password is stored yet, so even the right pair fails.
			Assert.False(passwords.CheckPasswordAndStaffId("geheim", "7"));

			passwords.StorePassword("geheim", "7");

			Assert.True(passwords.CheckPasswordAndStaffId("geheim", "7"));
			// The check is case-sensitive and bound to the staff id, and it is false for a null
			// password.
			Assert.False(passwords.CheckPasswordAndStaffId("Geheim", "7"));
			Assert.False(passwords.CheckPasswordAndStaffId("geheim", "8"));
			Assert.False(passwords.CheckPasswordAndStaffId(null, "7"));
			// After clearing, the stored pair no longer matches.
			passwords.ClearPassword();
			Assert.False(passwords.CheckPasswordAndStaffId("geheim", "7"));
		}

		[Fact]
		public void CryptService_DecryptsOnlyWithThePasswordAndAnUnalteredMessage()
		{
			using var app = new AppFixture();
			var crypt = app.Get<ICryptService>();
			var payload = new byte[] { 1, 2, 3 };

			var encrypted = crypt.SimpleEncryptWithPassword("geheim", "device-1", payload);
			var bytes = Convert.FromBase64String(encrypted);

			// The Base64-decoded output begins with the payload bytes.
			Assert.Equal(payload, bytes.Take(3));
			Assert.Equal("geheim", crypt.SimpleDecryptWithPassword(encrypted, "device-1", payload.Length));
			// Another device id makes decryption return null instead of the password.
			Assert.Null(crypt.SimpleDecryptWithPassword(encrypted, "device-2", payload.Length));
			// Flipping one bit 40 bytes before the end makes decryption return null.
			bytes[^40] ^= 1;
			Assert.Null(crypt.SimpleDecryptWithPassword(Convert.ToBase64String(bytes), "device-1", payload.Length));
			// Two encryptions of the same input give different outputs.
			Assert.NotEqual(encrypted, crypt.SimpleEncryptWithPassword("geheim", "device-1", payload));
		}

		[Fact]
		public async Task OfflineLogin_NeedsTheStoredPasswordOfAKnownStaffMember()
		{
			using var app = new AppFixture();
			await app.Login(7);
			app.Get<IPasswordService>().StorePassword("geheim", "7");
			var staff = app.Get<IStaffService>();
			// Simulates having no network, and the finally block turns it back on so later tests
			// run online.
			Connectivity.SwitchedOff = true;
			try
			{
				Assert.Equal("Anna Muster", (await staff.Authenticate("7", "geheim")).DisplayName);
				// A wrong password offline throws OfflineLoginFailedException instead of returning
				// a staff member.
				await Assert.ThrowsAsync<OfflineLoginFailedException>(() => staff.Authenticate("7", "falsch"));
			}
			finally
			{
				Connectivity.SwitchedOff = false;
			}
		}
	}
}
