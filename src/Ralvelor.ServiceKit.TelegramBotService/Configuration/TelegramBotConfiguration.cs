/*
 * Settable holder for the bot token, an optional Bot API server address, and the chat ids messages
 * go to.
 */
using System.Collections.Generic;

namespace Ralvelor.ServiceKit.TelegramBotService.Configuration
{
    public class TelegramBotConfiguration : ITelegramBotConfiguration
    {
        public string Token { get; set; }
        public string BaseUrl { get; set; }
        public List<string> Charts { get; set; }
    }
}
