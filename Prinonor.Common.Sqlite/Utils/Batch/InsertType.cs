namespace Prinonor.Common.Sqlite.Utils.Batch
{
    // This could be a boolean, but I find a dedicated enum cleaner
    public enum InsertType { Insert, InsertOrReplace }
}
