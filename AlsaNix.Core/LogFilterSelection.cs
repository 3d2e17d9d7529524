/*
 * Holds one on/off flag for each log level, from Trace to Error.
 */
namespace AlsaNix.Core
{
    public class LogFilterSelection
    {
        public bool Trace { get; set; }
        public bool Debug { get; set; }
        public bool Info { get; set; }
        public bool Warning { get; set; }
        public bool Error { get; set; }
    }
}
