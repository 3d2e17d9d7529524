/*
 * SQLite key-value row; Key is the primary key, so each key is stored once.
 */
using SQLite;

namespace AlsaNix.Core.Models.Database.Main
{
    public class DbAppSettings
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
