/*
 * Forwards messages to every handler registered for the one context type fixed at construction.
 */
namespace Belvevik.Lumberjack
{
    public class DynamicLogger
    {
        private LogContextType _logContext;
        private LogHandler     _handler;

        public DynamicLogger(LogContextType logContext)
        {
            _logContext = logContext;
            _handler    = null;
        }

        public void Register(LogHandler handler)
        {
            // Handlers chain, so one registered twice runs twice; with none registered, Log does
            // nothing.
            _handler += handler;
        }

        public void Log(LogLevel logLevel, string logMessage)
        {
            if (_handler != null)
            {
                _handler.Invoke(logMessage, logLevel, _logContext);
            }
        }
    }
}
