using JetBrains.Annotations;
using System;

namespace Prinonor.Common.Sqlite.Schema
{
	/// <summary>
	/// Marks an <see cref="IMigration"/> that will run to migrate to the schema version
	/// defined with <see cref="TargetVersion"/>
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class MigrationAttribute : Attribute
	{
		/// <summary>
		/// This is never assigned, so it always reads as 0.
		/// </summary>
		[PublicAPI]
		public uint TargetVersion { get; }
	}
}
