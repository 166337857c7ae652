// Stand-in for the Telegram Bot API (https://core.telegram.org/bots/api), for tests and local tries only.
// Listens on 127.0.0.1, answers POST /bot<token>/sendMessage as the Bot API does ({"ok":true,"result":<Message>})
// and records each chat id and text; a chat named in FailChats gets the Bot API's 400 "chat not found" error.
// Point TelegramBotConfiguration.BaseUrl at BaseUrl.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TelegramBotApiStub
{
    public class BotApiStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private int _messageId;

        public string BaseUrl { get; }
        public ConcurrentQueue<(string ChatId, string Text)> Messages { get; } = new();
        public ConcurrentDictionary<string, bool> FailChats { get; } = new();

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public BotApiStub(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _ = Task.Run(ListenAsync);
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                try { Answer(context); }
                finally { context.Response.Close(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            // Only POST is matched and the token after "bot" is never checked. The real Bot API
            // also takes GET and answers 401 Unauthorized for a bad token.
            if (context.Request.HttpMethod != "POST" || segments.Length != 2 || !segments[0].StartsWith("bot")
                || !segments[1].Equals("sendMessage", StringComparison.OrdinalIgnoreCase))
            {
                Write(context, 404, new JsonObject { ["ok"] = false, ["error_code"] = 404, ["description"] = "Not Found" });
                return;
            }

            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            // Only a JSON body is read. The real API also accepts form-encoded and query-string
            // parameters.
            var request = JsonNode.Parse(reader.ReadToEnd());
            var chatId = request?["chat_id"]?.ToString();
            var text = request?["text"]?.ToString();
            if (string.IsNullOrEmpty(chatId) || string.IsNullOrEmpty(text) || FailChats.ContainsKey(chatId))
            {
                var description = string.IsNullOrEmpty(chatId) ? "Bad Request: chat_id is empty"
                    : string.IsNullOrEmpty(text) ? "Bad Request: message text is empty" : "Bad Request: chat not found";
                Write(context, 400, new JsonObject { ["ok"] = false, ["error_code"] = 400, ["description"] = description });
                return;
            }

            Messages.Enqueue((chatId, text));
            // An "@name" chat id gets id 0 and type "private" here. The real API resolves it to
            // the chat's real id and type, and its Message also carries a "from" user.
            var chat = new JsonObject { ["id"] = long.TryParse(chatId, out var id) ? id : 0, ["type"] = id < 0 ? "group" : "private" };
            if (id == 0) chat["username"] = chatId.TrimStart('@');
            Write(context, 200, new JsonObject
            {
                ["ok"] = true,
                ["result"] = new JsonObject
                {
                    ["message_id"] = Interlocked.Increment(ref _messageId),
                    ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    ["chat"] = chat,
                    ["text"] = text,
                },
            });
        }

        private static void Write(HttpListenerContext context, int status, JsonObject body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
