using System;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Exceptions
{
    public class PragmaException : SQLiteException
    {
        /// <summary>
        /// This hides the base property. Exception.InnerException stays null because the base
        /// constructor gets no inner exception.
        /// </summary>
        private Exception InnerException { set; get; }

        /// <summary>
        /// The original result code is kept, and its message is appended after the new one.
        /// </summary>
        public PragmaException(string message, SQLiteException exception) : base(exception.Result, $"{message}: {exception.Message}") {
            InnerException = exception;
        }
    }
}
