/*
 * Sends one HTML mail through EmailSender to a small SMTP responder on a loopback port, then
 * checks the message text it captured. ReceiveOneMail is started before the send, so its accept is
 * already waiting when the client connects. It returns everything sent after DATA, and the test
 * pulls the encoded subject and the body out of that text and decodes both back to UTF-8.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Ralvelor.ServiceKit.EmailService;

namespace SelmeTix.Tests
{
    public class EmailSenderTests
    {
        // Takes one SMTP session on 127.0.0.1 and returns the DATA it received.
        private static async Task<string> ReceiveOneMail(TcpListener listener)
        {
            using var client = await listener.AcceptTcpClientAsync();
            using var stream = client.GetStream();
            using var reader = new StreamReader(stream, Encoding.ASCII);
            using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            var data = new StringBuilder();
            await writer.WriteLineAsync("220 localhost ready");
            string line;
            // Every command gets 250 except QUIT, which ends the session. DATA first collects
            // lines up to the lone dot and then also gets its 250.
            while ((line = await reader.ReadLineAsync()) != null)
            {
                var command = line.Split(' ')[0].ToUpperInvariant();
                if (command == "QUIT") { await writer.WriteLineAsync("221 bye"); break; }
                if (command == "DATA")
                {
                    await writer.WriteLineAsync("354 end with .");
                    while ((line = await reader.ReadLineAsync()) != ".")
                        data.Append(line).Append("\r\n");
                }
                await writer.WriteLineAsync("250 OK");
            }
            return data.ToString();
        }

        /// <summary>
        /// The Base64 bytes of all encoded words are joined before a single UTF-8 decode. A
        /// Cyrillic character split across two encoded words therefore still comes back whole.
        /// </summary>
        private static string DecodeWords(string header) =>
            Encoding.UTF8.GetString(Regex.Matches(header, @"=\?utf-8\?B\?(.*?)\?=", RegexOptions.IgnoreCase)
                .SelectMany(m => Convert.FromBase64String(m.Groups[1].Value)).ToArray());

        [Fact]
        public async Task SendAsync_DeliversHtmlMail()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
            // configuration.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = ReceiveOneMail(listener);
            var config = new EmailConfiguration { SmtpServer = "127.0.0.1", SmtpPort = ((IPEndPoint)listener.LocalEndpoint).Port };

            await new EmailSender(config).SendAsync("dev@example.com", "Перехват ошибки", "<b>Ошибка</b> в отчёте");
            var mail = await received;
            listener.Stop();

            Assert.Contains("To: dev@example.com", mail);
            Assert.Contains("Content-Type: text/html", mail);
            // With Multiline, ^ finds the Subject header, and the repeated group also takes folded
            // continuation lines that begin with CRLF plus whitespace.
            Assert.Equal("Перехват ошибки", DecodeWords(Regex.Match(mail, @"^Subject: (.*(\r\n\s.*)*)", RegexOptions.Multiline).Groups[1].Value));
            // The body is everything after the first blank line. Convert.FromBase64String skips
            // the line breaks inside it.
            var body = mail.Substring(mail.IndexOf("\r\n\r\n", StringComparison.Ordinal));
            Assert.Equal("<b>Ошибка</b> в отчёте", Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim())));
        }
    }
}
