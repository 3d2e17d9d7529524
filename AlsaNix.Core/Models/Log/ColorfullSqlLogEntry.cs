/*
 * Wraps SQL log entries with a display colour chosen by severity. The copying constructor takes
 * the seven base fields of an existing SqlLogEntry, and From maps a whole list that way.
 */
using System.Collections.Generic;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using System.Drawing;
using System.Linq;

namespace AlsaNix.Core.Models.Log
{
    public class ColorfullSqlLogEntry : SqlLogEntry
    {
        public ColorfullSqlLogEntry()
        {
            
        }
        
        /// <summary>
        /// Copies field by field, so any base-class field not listed here stays at its default.
        /// </summary>
        public ColorfullSqlLogEntry(SqlLogEntry entry)
        {
            Id = entry.Id;
            Message = entry.Message;
            Severity = entry.Severity;
            Timestamp = entry.Timestamp;
            Caller = entry.Caller;
            LineNumber = entry.LineNumber;
            Path = entry.Path;
        }

        /// <summary>
        /// Severities other than the five listed fall back to the same colour as Verbose. The
        /// getter parses the hex string again on every access.
        /// </summary>
        public Color SeverityColor =>
            Severity switch
            {
                Severity.Verbose => ColorTranslator.FromHtml("#9E9E9E"),
                Severity.Debug => ColorTranslator.FromHtml("#2196F3"),
                Severity.Info => ColorTranslator.FromHtml("#4CAF50"),
                Severity.Warning => ColorTranslator.FromHtml("#FFEB3B"),
                Severity.Error => ColorTranslator.FromHtml("#F44336"),
                _ => ColorTranslator.FromHtml("#9E9E9E"),
            };

        /// <summary>
        /// The result is a lazy LINQ sequence: wrappers are created anew on each enumeration, and
        /// later changes to the list show up the next time it is enumerated. A null list makes
        /// Select throw ArgumentNullException.
        /// </summary>
        public static IEnumerable<ColorfullSqlLogEntry> From(List<SqlLogEntry> entries)
        {
            return entries.Select(sqLogEntry => new ColorfullSqlLogEntry(sqLogEntry));
        }
    }
}
