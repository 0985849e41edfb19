/*
 * Static helpers that put the source type and the message, and for errors the exception's full
 * text, into one line. Each line goes to Trace, whose listeners decide where it ends up.
 */
using System;
using System.Diagnostics;

namespace Encore.Logger
{
    /// <summary>
    /// Writes the data-access layer's errors and warnings through System.Diagnostics.Trace.
    /// </summary>
    public static class Log
    {
        public static void LogError(string message, System.Exception exception, Type source)
        {
            // The exception's ToString adds its type, message, stack trace and inner exceptions to
            // the line.
            Trace.TraceError("{0}: {1} {2}", source, message, exception);
        }

        public static void LogError(string message, Type source)
        {
            Trace.TraceError("{0}: {1}", source, message);
        }

        public static void LogWarn(string message, Type source)
        {
            Trace.TraceWarning("{0}: {1}", source, message);
        }
    }
}
