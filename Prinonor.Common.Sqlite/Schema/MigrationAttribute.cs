using JetBrains.Annotations;
using System;

namespace Prinonor.Common.Sqlite.Schema
{
	/// <summary>
	/// Marks an <see cref="ISchemaMigrator"/> that will run to migrate to the schema version
	/// defined with <see cref="TargetVersion"/>
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class MigrationAttribute : Attribute
	{
		/// <param name="targetVersion">The schema version the marked migrator migrates to</param>
		public MigrationAttribute(uint targetVersion) => TargetVersion = targetVersion;

		/// <summary>
		/// The schema version reached once the marked migrator has run.
		/// </summary>
		[PublicAPI]
		public uint TargetVersion { get; }
	}
}
