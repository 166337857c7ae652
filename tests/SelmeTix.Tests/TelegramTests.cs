/*
 * Checks TelegramBotSender against BotApiStub, which records each delivered chat and text and
 * fails the chats listed in FailChats. One test sends directly. The other wires the sender into
 * the file logger, so logged errors become chat messages and the sender's own failures are written
 * to that same log file.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Ralvelor.ServiceKit.FileLogger;
using Ralvelor.ServiceKit.TelegramBotService;
using Ralvelor.ServiceKit.TelegramBotService.Configuration;
using TelegramBotApiStub;

namespace SelmeTix.Tests
{
    public class TelegramTests
    {
        /// <summary>
        /// Charts holds the chat identifiers the sender posts to, in order.
        /// </summary>
        private static ITelegramBotSender Sender(BotApiStub stub, params string[] chats) =>
            new TelegramBotSender(new TelegramBotConfiguration { Token = "123456:test-token", BaseUrl = stub.BaseUrl, Charts = chats.ToList() },
                NullLogger<TelegramBotSender>.Instance);

        [Fact]
        public void SendText_ReachesEveryChat_PastOneThatFails()
        {
            using var stub = new BotApiStub();
            stub.FailChats["-202"] = true;

            Sender(stub, "101", "-202", "303").SendText("отчёт готов");

            // Only successful deliveries are recorded, in send order, so a failing chat does not
            // stop the chats after it.
            Assert.Equal(new[] { ("101", "отчёт готов"), ("303", "отчёт готов") }, stub.Messages.ToArray());
        }

        // As Startup joins them: the sender's own logger comes from the factory the file logger joins.
        private static LoggerFactory Joined(string logFile, BotApiStub stub, string token, params string[] chats)
        {
            var factory = new LoggerFactory();
            factory.AddFile(FileLoggerTests.LoggerSection(logFile, "Information", "dev@example.com"), new TelegramBotSender(
                new TelegramBotConfiguration { Token = token, BaseUrl = stub.BaseUrl, Charts = chats.ToList() }, factory.CreateLogger<TelegramBotSender>()));
            return factory;
        }

        [Fact]
        public async Task FileLoggerErrors_ReachChats_AsStartupJoinsThem_AndFailedReportsAreNotReportedAgain()
        {
            using var stub = new BotApiStub();
            stub.FailChats["-202"] = true;
            var log = Directory.CreateTempSubdirectory().FullName + "/log.txt";
            using var factory = Joined(log, stub, "123456:test-token", "101", "-202");

            factory.CreateLogger("FileLogger").LogError(new InvalidOperationException("disk full"), "save failed");

            // Delivery finishes after LogError returns. The loop waits up to 100 × 50 ms for the
            // failure line about chat -202, then 500 ms more for any report of that failure.
            for (var i = 0; i < 100 && !File.ReadAllText(log).Contains("-202"); i++)
                await Task.Delay(50);
            await Task.Delay(500);
            // Exactly one message shows that the logged delivery failure was not forwarded to the
            // chats again. The text is the subject, a newline, then the details.
            var (chat, text) = Assert.Single(stub.Messages);
            Assert.Equal("101", chat);
            Assert.StartsWith("Перехват ошибки приложения tests\n", text);
            Assert.Contains("disk full", text);
            Assert.Single(File.ReadAllLines(log), l => l.Contains("telegram-чат -202 с ошибкой"));

            // The personal edition's placeholder token is refused before any request is made.
            using var personal = Joined(log, stub, "<telegram-bot-token>", "101");
            personal.CreateLogger("FileLogger").LogError(new InvalidOperationException("disk full"), "save failed");
            await Task.Delay(200);
            // The shared log file now has exactly one line about the refused token, and the stub
            // received no new message.
            Assert.Single(File.ReadAllLines(log), l => l.Contains("Ошибка отправки уведомления в telegram"));
            Assert.Single(stub.Messages);
        }
    }
}
