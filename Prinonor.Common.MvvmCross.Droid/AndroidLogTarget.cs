/*
 * Writes log entries to the Android system log, flattening each into one line with severity,
 * timestamp, caller and line number, then logging it at the Android level matching its severity.
 */
using Prinonor.Common.Debugging.Log;

namespace Prinonor.Common.MvvmCross.Droid
{
    public class AndroidLogTarget : ILogTarget
    {
        /// <summary>
        /// Read on every Log call, so a changed tag applies to later entries.
        /// </summary>
        public string LogTag { get; set; }

        public AndroidLogTarget(string logTag) => LogTag = logTag;

        public void Log(LogEntry entry)
        {
            var formattedMessage = $"[{entry.Severity}] [{entry.Timestamp}] ({entry.Caller}@{entry.LineNumber}): {entry.Message}";
            // Severities without a case here are not written; EnteringMethod goes out as Verbose,
            // Android's lowest level.
            switch (entry.Severity)
            {
                case Debugging.Severity.EnteringMethod:
                    Android.Util.Log.Verbose(LogTag, formattedMessage);
                    break;
                case Debugging.Severity.Debug:

                    Android.Util.Log.Debug(LogTag, formattedMessage);
                    break;
                case Debugging.Severity.Info:

                    Android.Util.Log.Info(LogTag, formattedMessage);
                    break;
                case Debugging.Severity.Warning:

                    Android.Util.Log.Warn(LogTag, formattedMessage);
                    break;
                case Debugging.Severity.Error:

                    Android.Util.Log.Error(LogTag, formattedMessage);
                    break;
            }
        }
    }
}
