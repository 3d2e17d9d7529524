/*
 * SQLite row for a staff member with display name, access token and last login time, keyed by
 * StaffId.
 */
using System;
using SQLite;

namespace AlsaNix.Core.Models.Database.Main
{
    public class DbActiveStaff
    {
        [PrimaryKey]
        public long StaffId { get; set; }

        public string DisplayName { get; set; }

        public string AccessToken { get; set; }

        public DateTime LastLogin { get; set; }
    }
}
