/*
 * Keeps one DynamicLogger per context type, created on first request and reused afterward along
 * with its handlers.
 */
using System.Collections.Generic;

namespace Belvevik.Lumberjack
{
    public class LoggerFactory
    {
        private Dictionary <LogContextType, DynamicLogger> _loggers;

        public LoggerFactory() => _loggers = new Dictionary <LogContextType, DynamicLogger>();

        public DynamicLogger GetLogger(LogContextType logContext)
        {
            DynamicLogger retVal = null;
            try
            {
                retVal = _loggers[logContext];
            }
            catch (System.Exception)
            {
                // A missing key makes the indexer throw; any exception lands here and stores a new
                // logger for that context.
                retVal             = new DynamicLogger(logContext);
                _loggers[logContext] = retVal;
            }
            return retVal;
        }
    }
}
