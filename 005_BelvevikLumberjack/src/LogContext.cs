/*
 * Lazily creates a shared instance holding the logger factory and the verbose flag that Logger
 * reads on every call.
 */
namespace Belvevik.Lumberjack
{
    public class LogContext
    {
        private static LogContext _instance = null;
        public  static LogContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LogContext();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Verbose output is on by default; each instance built here gets its own factory.
        /// </summary>
        public LogContext()
        {
            LoggerFactory  = new LoggerFactory();
            VerboseLogging = true;
        }

        public LoggerFactory LoggerFactory  { get; protected set; }
        public bool          VerboseLogging { get; set; }
    }
}
