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
        private static ITelegramBotSender Sender(BotApiStub stub, params string[] chats) =>
            new TelegramBotSender(new TelegramBotConfiguration { Token = "123456:test-token", BaseUrl = stub.BaseUrl, Charts = chats.ToList() },
                NullLogger<TelegramBotSender>.Instance);

        [Fact]
        public void SendText_ReachesEveryChat_PastOneThatFails()
        {
            using var stub = new BotApiStub();
            stub.FailChats["-202"] = true;

            Sender(stub, "101", "-202", "303").SendText("отчёт готов");

            Assert.Equal(new[] { ("101", "отчёт готов"), ("303", "отчёт готов") }, stub.Messages.ToArray());
        }

        [Fact]
        public async Task FileLoggerErrors_ReachChats_AsStartupJoinsThem()
        {
            using var stub = new BotApiStub();
            var dir = Directory.CreateTempSubdirectory().FullName;
            using var factory = new LoggerFactory().AddFile(FileLoggerTests.LoggerSection(dir + "/log.txt", "Information", "dev@example.com"), Sender(stub, "101"));

            factory.CreateLogger("FileLogger").LogError(new InvalidOperationException("disk full"), "save failed");

            for (var i = 0; i < 100 && stub.Messages.IsEmpty; i++)
                await Task.Delay(50);
            var (chat, text) = Assert.Single(stub.Messages);
            Assert.Equal("101", chat);
            Assert.StartsWith("Перехват ошибки приложения tests\n", text);
            Assert.Contains("disk full", text);
        }
    }
}
