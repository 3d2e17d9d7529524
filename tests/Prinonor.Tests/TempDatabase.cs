/*
 * Gives each test its own database folder and connection service and tidies both away on dispose.
 * Every connection opened through Open records its label. Dispose closes only the labels still
 * open and then deletes the folder. Until polls an asynchronous condition for tests that wait on
 * background work. Item and Pair are the table types those tests use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using SQLite;

namespace Prinonor.Tests
{
	/// <summary>
	/// A temporary folder with its own connection service; closes what it opened and deletes the
	/// folder on dispose.
	/// </summary>
	public sealed class TempDatabase : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps parallel tests' databases apart.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "prinonor-" + Guid.NewGuid().ToString("N"));
		public readonly DatabaseConnectionService Service;
		private readonly List<string> _labels = new List<string>();

		public TempDatabase()
		{
			Directory.CreateDirectory(Folder);
			Service = new DatabaseConnectionService(new DatabaseConfiguration(Folder));
		}

		public SQLiteAsyncConnectionExt Open(string label = "MAIN")
		{
			// Records the label even when setup throws, which Dispose tolerates through its open
			// check.
			_labels.Add(label);
			return Service.SetupConnection(label);
		}

		public async Task<SQLiteAsyncConnectionExt> OpenWith(params Type[] types)
		{
			var connection = Open();
			await connection.CreateTablesAsync(CreateFlags.None, types);
			return connection;
		}

		public void Dispose()
		{
			foreach (var label in _labels)
				if (Service.GetConnectionByLabel(label) != null) Service.CloseConnection(label);
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// Waits up to five seconds for the condition.
		/// </summary>
		public static async Task Until(Func<Task<bool>> condition)
		{
			// 250 tries 20 ms apart give about five seconds; on timeout it simply returns, and the
			// caller's next assertion reports the failure.
			for (var i = 0; i < 250 && !await condition(); i++) await Task.Delay(20);
		}
	}

	public class Item
	{
		[PrimaryKey] public int Id { get; set; }
		public string Name { get; set; }
	}

	public class Pair
	{
		[PrimaryKey] public int A { get; set; }
		/// <summary>
		/// The two key properties together form a composite key, and B is stored in a column named
		/// Order.
		/// </summary>
		[PrimaryKey, Column("Order")] public int B { get; set; }
		[Indexed(Name = "ix_pair_kind_name", Order = 2, Unique = true)] public string Name { get; set; }
		/// <summary>
		/// Order 1 puts Kind before Name in the shared unique index.
		/// </summary>
		[Indexed(Name = "ix_pair_kind_name", Order = 1, Unique = true)] public int Kind { get; set; }
	}
}
