using System;

using BrariVan.Core.Configuration;

namespace BrariVan.Utility.Common.Logging
{
    /// <summary>
    /// Writes log lines (<c>[LEVEL] category: text</c>) to the standard error stream. Debug, Timing and Trace
    /// lines are written only when enabled in the Logging/Levels configuration (read once); the others always.
    /// </summary>
    public static class Log
    {
        #region Fields

        private static readonly bool _isDebugLoggingEnabled = IsLevelEnabled("Debug");
        private static readonly bool _isTimingLoggingEnabled = IsLevelEnabled("Timing");
        private static readonly bool _isTraceLoggingEnabled = IsLevelEnabled("Trace");

        #endregion Fields

        #region Properties

        /// <summary>
        /// True when Debug lines are written.
        /// </summary>
        public static bool IsDebugLoggingEnabled
        {
            get { return _isDebugLoggingEnabled; }
        }

        /// <summary>
        /// True when Timing lines are written.
        /// </summary>
        public static bool IsTimingLoggingEnabled
        {
            get { return _isTimingLoggingEnabled; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Writes a trace line on entering a call and returns a running stopwatch for <see cref="TraceOut"/>.
        /// </summary>
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            if (_isTraceLoggingEnabled)
            {
                Write("TRACE", category, "in");
            }
            return Stopwatch.Instance;
        }

        /// <summary>
        /// Writes a trace line on leaving a call, with the seconds elapsed since <see cref="TraceIn"/>.
        /// </summary>
        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            if (_isTraceLoggingEnabled)
            {
                Write("TRACE", category, "out" + Elapsed(stopwatch));
            }
        }

        /// <summary>
        /// Writes a debug line.
        /// </summary>
        public static void Debug(LoggingCategory category, string text)
        {
            if (_isDebugLoggingEnabled)
            {
                Write("DEBUG", category, text);
            }
        }

        /// <summary>
        /// Writes a formatted debug line.
        /// </summary>
        public static void Debug(string format, params object[] args)
        {
            if (_isDebugLoggingEnabled)
            {
                Write("DEBUG", null, Format(format, args));
            }
        }

        /// <summary>
        /// Writes a warning line.
        /// </summary>
        public static void Warn(LoggingCategory category, string text)
        {
            Write("WARN", category, text);
        }

        /// <summary>
        /// Writes a formatted warning line.
        /// </summary>
        public static void WarnForce(string format, params object[] args)
        {
            Write("WARN", null, Format(format, args));
        }

        /// <summary>
        /// Writes an information line.
        /// </summary>
        public static void InfoForce(LoggingCategory category, string text)
        {
            Write("INFO", category, text);
        }

        /// <summary>
        /// Writes a formatted error line.
        /// </summary>
        public static void Error(string format, params object[] args)
        {
            Write("ERROR", null, Format(format, args));
        }

        /// <summary>
        /// Writes an error line describing the exception.
        /// </summary>
        public static void Error(Exception exception)
        {
            Write("ERROR", null, exception.ToString());
        }

        /// <summary>
        /// Writes a formatted error line followed by the exception.
        /// </summary>
        public static void Error(Exception exception, string format, params object[] args)
        {
            Write("ERROR", null, Format(format, args) + " " + exception);
        }

        /// <summary>
        /// Writes a formatted timing line.
        /// </summary>
        public static void Timing(string format, params object[] args)
        {
            if (_isTimingLoggingEnabled)
            {
                Write("TIMING", null, Format(format, args));
            }
        }

        /// <summary>
        /// Writes a formatted timing line followed by the stopwatch's elapsed seconds.
        /// </summary>
        public static void Timing(Stopwatch stopwatch, string format, params object[] args)
        {
            if (_isTimingLoggingEnabled)
            {
                Write("TIMING", null, Format(format, args) + Elapsed(stopwatch));
            }
        }

        private static bool IsLevelEnabled(string level)
        {
            return bool.Parse(ConfigurationSection.GetSection("Logging").GetParameter("Levels").GetAttribute(level).Value);
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        private static string Elapsed(Stopwatch stopwatch)
        {
            return " (" + stopwatch.ElapsedSeconds(true).ToString("0.000") + " s)";
        }

        private static void Write(string level, LoggingCategory category, string text)
        {
            Console.Error.WriteLine(category == null ? "[" + level + "] " + text : "[" + level + "] " + category.Name + ": " + text);
        }

        #endregion Methods
    }
}
