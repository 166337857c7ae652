/*
 * Writes log entries as text lines appended to one file per month, with a static lock serializing
 * the writes. Log formats the message, dropping the entry when no formatter is given. _Log filters
 * by _logLevel and swallows any failure, and LogMessageToFile opens, writes and closes the file
 * for every entry. BeginScope returns null and IsEnabled returns a static flag.
 */
namespace SelmeTix.Database.Helpers;

using System;
using System.IO;
using Microsoft.Extensions.Logging;


internal class AiDbLogger : ILogger
{
   static object _lock = new object();
   static bool enabled = true;


   public IDisposable BeginScope<TState>(TState state)
   {
      return null;
   }

   public bool IsEnabled(LogLevel logLevel)
   {
      return enabled;
   }

   public void Log<TState>(LogLevel logLevel, EventId eventId, TState state,
            Exception exception, Func<TState, Exception, string> formatter)
   {
      if (formatter != null)
         _Log(logLevel, exception, formatter(state, exception));
   }

   /// <summary>
   /// Left at its default, LogLevel.Trace, so every level passes the check in _Log.
   /// </summary>
   private LogLevel _logLevel;

   private void _Log(LogLevel logLevel, Exception exception, string message)
   {
      try
      {
         if (logLevel >= _logLevel)
            LogMessageToFile(logLevel, exception, message);
      }
      catch
      {
         ///  У нас есть проблема, пишем в файл не очень хорошо.
      }
   }


   private void LogMessageToFile(LogLevel logLevel, Exception exception, string message)
   {
      // The timestamp uses the current culture's general date-time format; for an exception, its
      // message, the inner exception's message and the stack trace follow on separate lines.
      string logline = $"{DateTime.Now:G} {logLevel.ToString()} {message}";
      lock (_lock)
      {
         var log = File.AppendText(GetLogFileName(logLevel, true));
         try
         {
            log.WriteLine(logline);
            if (exception != null)
            {
               log.WriteLine(exception.Message);
               if (exception.InnerException != null)
                  log.WriteLine(exception.InnerException.Message);
               // The stack trace is the outer exception's.
               log.WriteLine(exception.StackTrace);
            }
         }
         finally
         {
            log.Close();
         }
      }
   }

   private string GetLogFileName(LogLevel logLevel, bool createPath)
   {
      // One file per month, e.g. selmetix_db_2024_05.log; the directory is created if it is
      // missing.
      var logfile = @"C:\Temp\selmetix_db_" + DateTime.Today.ToString("yyyy_MM") + ".log";
      if (createPath)
         Directory.CreateDirectory(Path.GetDirectoryName(logfile));
      return logfile;
   }

}
