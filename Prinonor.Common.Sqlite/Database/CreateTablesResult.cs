/*
 * Holds one integer result per model type from table creation; only this assembly can construct
 * it.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
    /// <inheritdoc cref="SQLite.CreateTablesResult"/>
    public class CreateTablesResult
    {
        public Dictionary<Type, int> Results { get; private set; }

        internal CreateTablesResult() => this.Results = new Dictionary<Type, int>();
    }
}
