/*
 * Checks the file logger added through AddFile: which levels reach the file, how a date
 * placeholder in the path expands, and when an error is handed to the email sender.
 * RecordingSender implements IEmailSender by keeping every call in Sent. LoggerSection builds the
 * in-memory Logger configuration, which TelegramTests also reuses.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Ralvelor.ServiceKit.EmailService;
using Ralvelor.ServiceKit.FileLogger;

namespace SelmeTix.Tests
{
    public class FileLoggerTests
    {
        public class RecordingSender : IEmailSender
        {
            public List<(string Email, string Subject, string Message)> Sent { get; } = new();

            public Task SendAsync(string email, string subject, string message)
            {
                Sent.Add((email, subject, message));
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// A null developer address is stored as a null value. Instance is fixed to tests, and the
        /// subject asserted below ends with that name.
        /// </summary>
        public static IConfigurationSection LoggerSection(string file, string logLevel, string developerEmail = null) =>
            new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Logger:File"] = file,
                ["Logger:LogLevel"] = logLevel,
                ["Logger:DeveloperEmail"] = developerEmail,
                ["Logger:Instance"] = "tests",
            }).Build().GetSection("Logger");

        [Fact]
        public void Entries_AtAndAboveLevel_ReachDatedFile()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // The date placeholder with format yyyy-MM becomes a folder named for the current year
            // and month, matching the path built from DateTime.Now below.
            using var factory = new LoggerFactory().AddFile(LoggerSection(dir + "/{date:format=yyyy-MM}/app.log", "Warning"), new RecordingSender());
            var logger = factory.CreateLogger("FileLogger");

            logger.LogInformation("info entry");
            logger.LogWarning("warning entry");
            logger.LogCritical("critical entry");

            // The file is read before the factory is disposed, so each entry must be on disk once
            // its call returns. A line holds the level name followed by the message.
            var text = File.ReadAllText($"{dir}/{DateTime.Now:yyyy-MM}/app.log");
            Assert.DoesNotContain("info entry", text);
            Assert.Contains("Warning warning entry", text);
            Assert.Contains("Critical critical entry", text);
        }

        /// <summary>
        /// Mail goes out only when a developer address is set, the level is Error or higher and an
        /// exception is attached. Dropping any one of the three gives no mail.
        /// </summary>
        [Theory]
        [InlineData("dev@example.com", LogLevel.Error, true, 1)]
        [InlineData("dev@example.com", LogLevel.Critical, true, 1)]
        [InlineData(null, LogLevel.Error, true, 0)]
        [InlineData("dev@example.com", LogLevel.Error, false, 0)]
        [InlineData("dev@example.com", LogLevel.Warning, true, 0)]
        public void Errors_WithException_ReachDeveloper(string developerEmail, LogLevel level, bool withException, int sent)
        {
            var sender = new RecordingSender();
            var dir = Directory.CreateTempSubdirectory().FullName;
            using var factory = new LoggerFactory().AddFile(LoggerSection(dir + "/log.txt", "Information", developerEmail), sender);

            factory.CreateLogger("FileLogger").Log(level, withException ? new InvalidOperationException("disk full") : null, "save failed");

            Assert.Equal(sent, sender.Sent.Count);
            // The exception text reaches the file whether or not a mail was sent.
            Assert.Equal(withException, File.ReadAllText(dir + "/log.txt").Contains("disk full"));
            if (sent > 0)
            {
                Assert.Equal(developerEmail, sender.Sent[0].Email);
                Assert.Equal("Перехват ошибки приложения tests", sender.Sent[0].Subject);
                Assert.Contains("disk full", sender.Sent[0].Message);
            }
        }
    }
}
