/*
 * Defines log levels, context types and the handler signature, and offers one static entry point
 * per context. Each entry point routes a message through the shared LogContext to that context's
 * DynamicLogger. When verbose logging is on, the message is first tagged with its level and
 * context and with the caller's method, file and line taken from the stack. Handlers registered on
 * the factory's loggers receive the final text.
 */
using System;
using System.Diagnostics;

namespace Belvevik.Lumberjack
{
    public enum LogLevel
    {
        FATAL = 0,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        END,
    }

    public enum LogContextType
    {
        UI,
        MODEL,
        COMMAND,
        CHAT,
        END,
    }

    public delegate void LogHandler(string logMessage, LogLevel logLevel, LogContextType logContext);

    public class Logger
    {
        private static void Log(LogContextType logContext, LogLevel logLevel, string logMessage)
        {
            // With verbose off, the message reaches the handlers unchanged.
            if (LogContext.Instance.VerboseLogging)
            {
                string stackTraceString = Environment.StackTrace;
                if (!String.IsNullOrEmpty(stackTraceString))
                {
                    String[]     split   = stackTraceString.Split(Environment.NewLine.ToCharArray());
                    // Takes the stack-trace line at index 3, or the last line when there are fewer
                    // than four; with two lines that is index 1.
                    string       _Caller = split[split.Length < 4 ? split.Length - 1 : 3];
                    StackTrace   s       = new StackTrace(true);
                    String       File    = "";
                    String       Method  = "";
                    int          Line    = -1;
                    for (int i = 0; i < s.FrameCount; i++)
                    {
                        // Frame 0 is this method and frame 1 the LogUi-style wrapper, so frame 2
                        // is the code that called the wrapper; without such a frame, Line stays
                        // -1.
                        if (i == 2)
                        { 
                            StackFrame sf = s.GetFrame(i);
                            File = sf.GetFileName();
                            Method = sf.GetMethod().ToString();
                            Line = sf.GetFileLineNumber();
                        }
                    }
                    // Produces for example "[WARN:UI] text [in Method:File:Line]" followed by the
                    // caller line on a new line.
                    logMessage = String.Format("[{5}:{6}] {0} [in {1}:{2}:{3}]\n{4}", 
                        logMessage, 
                        Method, 
                        File, 
                        Line, 
                        _Caller,
                        logLevel.ToString(),
                        logContext.ToString());
                }
            }
            LogContext.Instance.LoggerFactory.GetLogger(logContext).Log(logLevel, logMessage);
        }

        public static void LogUi(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.UI, logLevel, logMessage);
        }

        public static void LogModel(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.MODEL, logLevel, logMessage);
        }

        public static void LogCommand(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.COMMAND, logLevel, logMessage);
        }

        public static void LogChat(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.CHAT, logLevel, logMessage);
        }
    }
}
