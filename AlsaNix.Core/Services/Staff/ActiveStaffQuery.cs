/*
 * Returns the staff row with the latest LastLogin by ordering descending and taking the first; an
 * empty table yields the type's default.
 */
using AlsaNix.Core.Models.Database.Main;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace AlsaNix.Core.Services.Staff
{
    class ActiveStaffQuery : IQuery<DbActiveStaff>
    {
        public Task<DbActiveStaff> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = new CancellationToken())
        {
            return connection.Table<DbActiveStaff>()
                .OrderByDescending(s => s.LastLogin)
                .FirstOrDefaultAsync();
        }
    }
}
