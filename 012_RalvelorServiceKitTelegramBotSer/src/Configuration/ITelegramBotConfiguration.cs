using System.Collections.Generic;

namespace Ralvelor.ServiceKit.TelegramBotService.Configuration
{
    public interface ITelegramBotConfiguration
    {
        public string Token { get; set; }
        /// <summary>
        /// Chat identifiers that every message is sent to, in list order.
        /// </summary>
        public List<string> Charts { get; set; }
    }
}
