namespace TelegramBotApiStub
{
    /// <summary>
    /// Runs the stand-in by itself: dotnet run -- [port] [chat id to fail ...]; prints each message it takes.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var stub = new BotApiStub(args.Length > 0 ? int.Parse(args[0]) : 8081);
            foreach (var chat in args.Skip(1))
                stub.FailChats[chat] = true;
            Console.WriteLine($"Telegram Bot API stand-in on {stub.BaseUrl}");
            while (true)
            {
                while (stub.Messages.TryDequeue(out var message))
                    Console.WriteLine($"{message.ChatId}: {message.Text}");
                Thread.Sleep(500);
            }
        }
    }
}
