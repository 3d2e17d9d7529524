using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using Prinonor.EntityModel.Sqlite.Transactional;
using Prinonor.Tests.Migrations;
using SQLite;
using Xunit;

namespace Prinonor.Tests
{
	public class SqliteTests
	{
		[Fact]
		public async Task ConnectionsAreSetUpAndClosedByLabel()
		{
			using var db = new TempDatabase();
			// A null label resolves to the service's main connection.
			var main = db.Open(null);
			var user = db.Open("User");

			Assert.Same(main, db.Service.MainConnection);
			Assert.Same(user, db.Service.GetConnectionByLabel("User"));
			// Setting up a label that is already open is rejected.
			Assert.Throws<InvalidOperationException>(() => db.Service.SetupConnection("User"));

			await db.Service.ApplySchema(new SchemaManager(new[] { typeof(Item) }, 3), "User");
			Assert.True(user.TableExists(typeof(Item)));
			Assert.False(main.TableExists(typeof(Item)));
			Assert.Equal(3, await user.GetPragma<int>("user_version"));
			// The schema was applied only to the labelled connection, whose file in the folder is
			// user.db.
			Assert.True(File.Exists(Path.Combine(db.Folder, "user.db")));

			db.Service.CloseConnection("User");
			Assert.Null(db.Service.GetConnectionByLabel("User"));
			// Closing a label that is no longer open throws, yet it can be set up again
			// afterwards.
			Assert.Throws<InvalidOperationException>(() => db.Service.CloseConnection("User"));
			Assert.NotNull(db.Service.SetupConnection("User"));
		}

		[Fact]
		public async Task SchemaManagerCreatesMigratesAndRecreates()
		{
			using var db = new TempDatabase();
			var connection = db.Open();
			await new SchemaManager(new[] { typeof(Item) }, 1).Update(connection);
			await connection.InsertAsync(new Item { Id = 1, Name = "old" });

			// Picks up migrations from this test assembly's migrations namespace, where only the
			// version 2 step exists.
			var migrator = new PartialMigrator(typeof(AddNoteMigration).Assembly, typeof(AddNoteMigration).Namespace);
			var manager = new SchemaManager(new[] { typeof(Item) }, 2) { Migrator = migrator };
			await manager.Update(connection);
			Assert.Equal(2, await manager.GetDatabaseSchemaVersion(connection));
			// The migration added the Note column and filled it for the row inserted at version 1.
			Assert.Equal("migrated", await connection.ExecuteScalarAsync<string>("select Note from Item where Id = 1"));

			var tooFar = new SchemaManager(new[] { typeof(Item) }, 3) { Migrator = migrator };
			// Going to version 3 with no step for it fails with MigrationException.
			await Assert.ThrowsAsync<MigrationException>(() => tooFar.Update(connection));

			await manager.Recreate(connection);
			Assert.Empty(await connection.Table<Item>().ToListAsync());
		}

		[Fact]
		public async Task TransactionCommitsOrRollsBackAndReleasesTheTurn()
		{
			using var db = new TempDatabase();
			var connection = await db.OpenWith(typeof(Item));
			var transactionable = new SqliteTransactionable(connection);

			// The body's result, one inserted row, is returned to the caller.
			Assert.Equal(1, await transactionable.RunInTransaction(() => connection.InsertAsync(new Item { Id = 1 })));
			// A throwing body rolls back its insert of Id 2 and the original exception reaches the
			// caller.
			var error = await Assert.ThrowsAsync<InvalidOperationException>(() => transactionable.RunInTransaction(async () =>
			{
				await connection.InsertAsync(new Item { Id = 2 });
				throw new InvalidOperationException("boom");
			}));
			Assert.Equal("boom", error.Message);
			// With a transaction already open on the underlying connection, RunInTransaction
			// refuses to start, and Id 4 is never inserted.
			connection.SynchronousConnection.BeginTransaction();
			await Assert.ThrowsAsync<InvalidOperationException>(() => transactionable.RunInTransaction(() => connection.InsertAsync(new Item { Id = 4 })));
			connection.SynchronousConnection.Rollback();
			// The timeout proves the failed attempts did not keep the transaction turn, since a
			// held turn would block this call.
			await transactionable.RunInTransaction(() => connection.InsertAsync(new Item { Id = 3 })).WaitAsync(TimeSpan.FromSeconds(5));

			var ids = (await connection.Table<Item>().ToListAsync()).Select(i => i.Id);
			// Only the two bodies that completed leave rows.
			Assert.Equal(new[] { 1, 3 }, ids.OrderBy(i => i));
		}

		[Fact]
		public async Task FailedCommitKeepsItsError()
		{
			using var db = new TempDatabase();
			var connection = db.Open();
			await connection.ExecuteAsync("pragma foreign_keys = on");
			await connection.ExecuteAsync("create table Parent (Id integer primary key)");
			// The deferred foreign key lets the insert itself succeed, so the violation appears
			// only at commit.
			await connection.ExecuteAsync("create table Child (Id integer primary key, ParentId integer references Parent (Id) deferrable initially deferred)");
			var transactionable = new SqliteTransactionable(connection);

			var error = await Assert.ThrowsAsync<SQLiteException>(() => transactionable.RunInTransaction(() => connection.ExecuteAsync("insert into Child values (1, 5)")));
			// The commit failure surfaces as a constraint error, and the row is gone afterwards.
			Assert.Equal(SQLite3.Result.Constraint, error.Result);
			Assert.Equal(0, await connection.ExecuteScalarAsync<int>("select count(*) from Child"));
		}

		[Fact]
		public async Task StreamedInsertAndDeleteWorkInBatches()
		{
			using var db = new TempDatabase();
			var connection = await db.OpenWith(typeof(Item));
			var items = Enumerable.Range(1, 5).Select(i => new Item { Id = i, Name = "a" }).ToList();

			await new SqlStreamedInsert<Item>(connection, InsertType.Insert, 4).PushAll(items);
			// Id 1 already exists, so a plain insert fails.
			await Assert.ThrowsAsync<SQLiteException>(() => new SqlStreamedInsert<Item>(connection, InsertType.Insert).PushAll(items.Take(1)));
			// InsertOrReplace overwrites Id 2's Name from a to b.
			await new SqlStreamedInsert<Item>(connection, InsertType.InsertOrReplace).PushAll(new[] { new Item { Id = 2, Name = "b" } });
			Assert.Equal("b", (await connection.GetAsync<Item>(2)).Name);

			// Deleting the first three items by key leaves Ids 4 and 5.
			await new SqlStreamedDelete<Item>(connection, 2).PushAll(items.Take(3));
			Assert.Equal(new[] { 4, 5 }, (await connection.Table<Item>().ToListAsync()).Select(i => i.Id).OrderBy(i => i));
		}

		[Fact]
		public async Task CompositeKeyTableGetsIndexesAndDeletesByKey()
		{
			using var db = new TempDatabase();
			var connection = db.Open();
			connection.SynchronousConnection.CreateCompositePrimaryKeyTable<Pair>();

			var index = await connection.QueryAsync<IndexColumn>("pragma index_info(ix_pair_kind_name)");
			// The index columns follow the Order values on Pair, Kind first, not the property
			// declaration order.
			Assert.Equal(new[] { "Kind", "Name" }, index.OrderBy(c => c.seqno).Select(c => c.name));
			var pairs = new[] { new Pair { A = 1, B = 1, Name = "x" }, new Pair { A = 1, B = 2, Name = "y" }, new Pair { A = 2, B = 1, Name = "z" } };
			await new SqlStreamedInsert<Pair>(connection, InsertType.Insert).PushAll(pairs);
			// Every pair has Kind 0, so another Name x repeats the unique key (0, x) held by the
			// first pair.
			await Assert.ThrowsAsync<SQLiteException>(() => connection.InsertAsync(new Pair { A = 3, B = 3, Name = "x" }));

			// Deletes match both key columns, leaving only the pair named z.
			await new SqlStreamedDeleteCompositePrimaryKey<Pair>(connection, 2).PushAll(pairs.Take(2));
			Assert.Equal("z", (await connection.Table<Pair>().ToListAsync()).Single().Name);
		}

		[Fact]
		public async Task PragmasAreReadWrittenAndFailuresWrapped()
		{
			using var db = new TempDatabase();
			var connection = db.Open();
			await connection.SetPragma("user_version", 7);
			Assert.Equal(7, await connection.GetPragma<int>("user_version"));
			await Assert.ThrowsAsync<PragmaException>(() => connection.GetPragma<int>("user_version("));
		}

		[Fact]
		public async Task LoggerEntriesReachTheLogTable()
		{
			using var db = new TempDatabase();
			var connection = await db.OpenWith(typeof(SqlLogEntry));
			// Starts null so the target has no connection and must hold its entries.
			Prinonor.Common.Sqlite.Database.SQLiteAsyncConnection current = null;
			var target = new SqlLogTarget(() => Task.FromResult(current));
			Logger.AddTarget(target);
			try
			{
				Logger.Info("buffered while offline");
				current = connection;
				Logger.Debug("below minimum");
				Logger.Warning("written");
				// Waits for exactly the buffered entry and the warning; the debug entry is
				// expected never to be written.
				await TempDatabase.Until(async () => (await Rows()).Length == 2);
			}
			finally { Logger.RemoveTarget(target); }

			var rows = await Rows();
			Assert.Equal(new[] { "buffered while offline", "written" }, rows.Select(r => r.Message));
			Assert.Equal(Severity.Warning, rows[1].Severity);
			// Caller and Path record where the log call was made in this test.
			Assert.Equal(nameof(LoggerEntriesReachTheLogTable), rows[1].Caller);
			Assert.EndsWith(nameof(SqliteTests) + ".cs", rows[1].Path);

			// Logger is global, so only rows logged from this file are counted.
			async Task<SqlLogEntry[]> Rows() => (await connection.Table<SqlLogEntry>().ToListAsync())
				.Where(r => r.Path.EndsWith(nameof(SqliteTests) + ".cs")).OrderBy(r => r.Id).ToArray();
		}

		[Fact]
		public async Task LoggerOverflowKeepsTheNewestEntries()
		{
			using var db = new TempDatabase();
			var connection = await db.OpenWith(typeof(SqlLogEntry));
			Prinonor.Common.Sqlite.Database.SQLiteAsyncConnection current = null;
			var calls = 0;
			// From the third call on the connection comes late, so an entry the target logs into
			// itself loops instead of recursing.
			var target = new SqlLogTarget(async () =>
			{
				if (Interlocked.Increment(ref calls) > 2) await Task.Yield();
				return current;
			}, maxBufferSize: 1);
			Logger.AddTarget(target);
			try
			{
				Logger.Info("dropped");
				Logger.Info("kept");
				// Gives the target time to try, and fail, to write while the connection is still
				// null.
				await Task.Delay(200);
				current = connection;
				Logger.Info("written");
				await TempDatabase.Until(async () => (await connection.Table<SqlLogEntry>().ToListAsync()).Count >= 2);
			}
			finally { Logger.RemoveTarget(target); }

			var rows = await connection.Table<SqlLogEntry>().ToListAsync();
			// The first entry was pushed out of the one-slot buffer; the held entry and the later
			// one are written in that order.
			Assert.Equal(new[] { "kept", "written" }, rows.OrderBy(r => r.Id).Select(r => r.Message));
		}

		public class IndexColumn
		{
			public int seqno { get; set; }
			public string name { get; set; }
		}
	}
}

namespace Prinonor.Tests.Migrations
{
	/// <summary>
	/// Marks this as the step that brings the schema to version 2.
	/// </summary>
	[Migration(2)]
	public class AddNoteMigration : ISchemaMigrator
	{
		public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion,
			IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default)
		{
			// Adds Note to the existing table, then sets it on every existing row; the other
			// parameters are not used.
			await connection.ExecuteAsync("alter table Item add column Note varchar");
			await connection.ExecuteAsync("update Item set Note = ?", "migrated");
		}
	}
}
