using System.Collections.Generic;

namespace Ralvelor.ServiceKit.TelegramBotService.Configuration
{
    public interface ITelegramBotConfiguration
    {
        public string Token { get; set; }
        /// <summary>
        /// Address of a Bot API server such as http://127.0.0.1:8081; null uses the public Bot API.
        /// </summary>
        public string BaseUrl { get; set; }
        /// <summary>
        /// Chat identifiers that every message is sent to, in list order.
        /// </summary>
        public List<string> Charts { get; set; }
    }
}
