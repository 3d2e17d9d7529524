/*
 * Event data that wraps one asynchronous SQLite connection, checked for null before it is stored.
 */
using System;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Events
{
    public class ConnectionEventArgs : EventArgs
    {
        private readonly SQLiteAsyncConnectionExt connection;

        public ConnectionEventArgs(SQLiteAsyncConnectionExt connection) {
            // The check runs before the assignment, so the field is never null.
            SimpleContracts.RequiresNotNull(connection, "connection");
            this.connection = connection;
        }
    }
}
