/*
 * Appends timestamped log lines to a file whose path comes from configuration, and mails a report
 * for error entries that carry an exception. Log formats the message and hands it to _Log, which
 * drops entries below the configured level. _Log writes the rest under a lock shared by every
 * instance, then starts SendErrorSafe without awaiting it. An AsyncLocal flag stops entries logged
 * during a send from starting another send.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Ralvelor.ServiceKit.FileLogger.Tools;
using Ralvelor.ServiceKit.EmailService;
using System.IO;

namespace Ralvelor.ServiceKit.FileLogger
{
    public class FileLogger : ILogger
    {
        private string filepath;
        private IConfigurationSection config;
        private IEmailSender emailSender;

        /// <summary>
        /// Minimum level written. With LogLevel set to Warning, an Information entry is skipped,
        /// while an Error entry is written and mailed.
        /// </summary>
        private LogLevel _logLevel = LogLevel.Information;

        /// <summary>
        /// Set while an error report is being sent and flowing with that call, so an entry the sender
        /// logs on the way (its own failure) is written to the file but not reported again.
        /// </summary>
        private static readonly System.Threading.AsyncLocal<bool> _sending = new System.Threading.AsyncLocal<bool>();

        public FileLogger(IConfigurationSection config, IEmailSender emailSender)
        {
            this.config = config;
            this.emailSender = emailSender;
            filepath = config["File"];
            if (string.IsNullOrEmpty(filepath)) filepath = "{basedir}/log.txt";
            // Enum.TryParse is case-sensitive here, so a value it cannot parse, such as a
            // misspelled name, leaves the default of Information.
            if (Enum.TryParse(config["LogLevel"], out LogLevel configuredLevel))
                _logLevel = configuredLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        private string GetLogFileName(LogLevel logLevel, bool createPath)
        {
            // The template is parsed on every call, so a path with a date tag moves to a new file
            // once the date changes.
            string result = FileLoggerParser.Parse(filepath);
            if (createPath)
            {
                string directory = Path.GetDirectoryName(result);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
            }
            return result;
        }

        /// <summary>
        /// The lock is static, and the provider makes one FileLogger per category, so writes from
        /// all categories are serialized and their lines do not interleave in a shared file.
        /// </summary>
        private static object _lock = new object();
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (formatter != null)
            {
                _Log(logLevel, exception, formatter(state, exception));
            }
        }

        private void _Log(LogLevel logLevel, Exception exception, string message)
        {
            // The empty catch swallows any failure, such as a locked or unwritable file, so
            // logging never throws into the caller.
            try
            {
                if (logLevel >= _logLevel)
                {
                    LogMessageToFile(logLevel, exception, message);
                    // Error and Critical entries also get a report, unless this call flows from a
                    // send already in progress; the file write above happens either way.
                    if (logLevel >= LogLevel.Error && !_sending.Value)
                        SendErrorSafe(logLevel, exception, message);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs synchronously up to the first await, so the caller continues while the mail is in
        /// flight. It returns at once when no DeveloperEmail is set or the entry has no exception.
        /// </summary>
        private async void SendErrorSafe(LogLevel logLevel, Exception exception, string message)
        {
            if (string.IsNullOrEmpty(config["DeveloperEmail"]) || exception == null) return;
            var instance = config["Instance"] ?? "";
            var body =
                $"Уровень ошибки: {logLevel}<br />" +
                $"Время: {DateTime.Now} <hr />" +
                $"Message: {RawHtmlString(message)}<br /><br />" +
                $"Exception: {RawHtmlString(exception)}<br /><br />" +
                (exception.InnerException != null ? "InnerException:<br />" + RawHtmlString(exception.InnerException) + "<br />" : "") +
                $"<hr />StackTrace: <br />" +
                RawHtmlString(exception.StackTrace);

            // The flag is set only after the body is built and only in this call's async flow, so
            // logging inside SendAsync sees true while other callers still see false.
            _sending.Value = true;
            try
            {
                await emailSender.SendAsync(config["DeveloperEmail"], "Перехват ошибки приложения " + instance, body);
            }
            catch
            {
                // A report that fails never ends the process (an async void would rethrow it).
            }
        }

        private static string RawHtmlString(object obj)
        {
            return obj == null ? "" : obj.ToString().Replace("\r\n", "<br />");
        }

        private void LogMessageToFile(LogLevel logLevel, Exception exception, string message)
        {
            lock (_lock)
            {
                var file = File.AppendText(GetLogFileName(logLevel, true));
                try
                {
                    file.WriteLine(string.Format("{0:G} {1} {2}", DateTime.Now, logLevel.ToString(), message));
                    if (exception != null)
                    {
                        // The exception's message, the inner exception's message, then the outer
                        // exception's stack trace.
                        file.WriteLine(exception.Message);
                        if (exception.InnerException != null)
                            file.WriteLine(exception.InnerException.Message);
                        file.WriteLine(exception.StackTrace);
                    }
                }
                finally
                {
                    file.Close();
                }
            }
        }
    }
}
