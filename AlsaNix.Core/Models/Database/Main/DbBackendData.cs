/*
 * Stores backend connection data, an id and a URL, as a SQLite row.
 */
using Prinonor.Common.Mono;
using AlsaNix.Core.Models.Network;
using SQLite;
using PreserveAttribute = Prinonor.Common.Mono.PreserveAttribute;

namespace AlsaNix.Core.Models.Database.Main
{
    [Preserve(AllMembers = true)]
    public class DbBackendData
    {
        /// <summary>
        /// Id has no AutoIncrement, and the converting constructor leaves it at 0, so rows built
        /// that way use this key.
        /// </summary>
        public const int DefaultPrimaryKey = 0;

        [PrimaryKey]
        public int Id { get; set; }

        public int BackendId { get; set; }

        public string Url { get; set; }
        
        /// <summary>
        /// sqlite-net needs a parameterless constructor to materialize rows.
        /// </summary>
        public DbBackendData()
        {
        }

        public DbBackendData(BackendData backendData)
        {
            BackendId = backendData.Id;
            Url = backendData.Url;
        }
    }
}
