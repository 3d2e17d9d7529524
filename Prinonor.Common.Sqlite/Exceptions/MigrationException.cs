/*
 * Exception for failed schema migrations, with an optional inner exception carrying the underlying
 * cause.
 */
using System;

namespace Prinonor.Common.Sqlite.Exceptions
{
    public class MigrationException : Exception
    {
        public MigrationException(string message) : base(message) { }

        public MigrationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
