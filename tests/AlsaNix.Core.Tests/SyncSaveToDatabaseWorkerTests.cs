/*
 * Checks that the sync save worker inserts or replaces rows by their key and removes rows whose
 * Codtr equals the deletion code. It works on the database of a logged-in staff session. Rows are
 * seeded first. The worker then runs once for patients with deletion code "3" and once for
 * questions with an empty code, and the tables are read back and compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Sync;
using AlsaNix.Core.Services.Sync.Steps;
using Prinonor.ContentModel.Progress;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class SyncSaveToDatabaseWorkerTests
	{
		[Fact]
		public async Task Worker_InsertsOrReplacesRowsAndDeletesThoseWithTheDeletionCode()
		{
			using var app = new AppFixture();
			var staff = await app.Login();
			var connection = staff.Connection.Connection;
			await connection.InsertAsync(new Patient { SpitexId = 1, PatientId = 1001, Lastname = "Alt" });
			await connection.InsertAsync(new Patient { SpitexId = 2, PatientId = 1002, Lastname = "Weg" });
			await connection.InsertAsync(new Question { Id = 101, Version = 1, Text1 = "weg" });
			await connection.InsertAsync(new Question { Id = 101, Version = 2, Text1 = "bleibt" });
			// The worker writes through the same connection that the seeding and the asserts use,
			// so its changes are visible to the reads below.
			var parameter = new SyncParameter(staff, connection, null, new SyncSettings(), new SyncProgress(), app.Get<IAppSettingsService>());

			// Builds a fresh worker for each call over the shared parameter, so each call saves
			// its own list of rows with its own deletion code.
			async Task Run<T>(List<T> rows, string deletionCode) where T : ITransferEntity<long>
				=> await new SyncSaveToDatabaseWorker<T, long>(parameter, rows, deletionCode).Execute(CancellationToken.None, new Progress<ProgressState>());

			// Patient 1 replaces its seeded row (Alt becomes Neu), patient 2 carries the deletion
			// code "3" and is removed, and patient 3 is new and inserted, so the rows left in
			// SpitexId order are Neu and Dazu.
			await Run(new List<Patient>
			{
				new Patient { SpitexId = 1, PatientId = 1001, Lastname = "Neu", Codtr = "1" },
				new Patient { SpitexId = 2, PatientId = 1002, Codtr = "3" },
				new Patient { SpitexId = 3, PatientId = 1003, Lastname = "Dazu", Codtr = "2" },
			}, "3");
			// An empty Codtr matches the empty deletion code, so version 1 ("weg") goes, while
			// version 2 with the same Id stays; the row key therefore spans both Id and Version.
			await Run(new List<Question> { new Question { Id = 101, Version = 1, Codtr = "" } }, string.Empty);

			var patients = await connection.Table<Patient>().ToListAsync();
			Assert.Equal(new[] { "Neu", "Dazu" }, patients.OrderBy(p => p.SpitexId).Select(p => p.Lastname));
			Assert.Equal("bleibt", Assert.Single(await connection.Table<Question>().ToListAsync()).Text1);
		}
	}
}
