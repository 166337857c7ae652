/*
 * Posts one text to each configured chat through the Telegram Bot API and logs the outcome for
 * each chat. SendTextAsync does the work. SendText blocks on it, and the Safe variants wrap those
 * two and log anything that escapes. SendAsync passes an e-mail-style subject and message into
 * SendTextSafeAsync.
 */
using Ralvelor.ServiceKit.TelegramBotService.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace Ralvelor.ServiceKit.TelegramBotService
{
    public class TelegramBotSender : ITelegramBotSender
    {
        private readonly ITelegramBotConfiguration _telegramBotConfiguration;
        private readonly ILogger<TelegramBotSender> _logger;

        public TelegramBotSender(ITelegramBotConfiguration telegramBotConfiguration, ILogger<TelegramBotSender> logger)
        {
            this._telegramBotConfiguration = telegramBotConfiguration;
            this._logger = logger;
        }

        public async Task SendTextAsync(string text)
        {
            _logger.LogInformation($"Отправка сообщения в telegram: {text}");
            // A new client is built on every call from the current Token and BaseUrl, so property
            // changes are picked up on the next send.
            var client = new TelegramBotClient(new TelegramBotClientOptions(_telegramBotConfiguration.Token, _telegramBotConfiguration.BaseUrl));

            // Each chat is tried on its own: a failure is logged and the loop continues, so send
            // errors never leave this method. A null Charts list throws here, outside the try.
            foreach (var chatid in _telegramBotConfiguration.Charts)
            {
                try
                {
                    await client.SendMessage(chatid, text);
                    _logger.LogInformation($"Отправка сообщения в telegram-чат {chatid} успешно выполнена");
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Отправка сообщения в telegram-чат {chatid} с ошибкой");
                }
            }
        }

        public void SendText(string text)
        {
            // Wait blocks the caller and wraps any exception in an AggregateException, which
            // SendTextSafe then catches.
            this.SendTextAsync(text).Wait();
        }

        public async Task SendTextSafeAsync(string text)
        {
            try
            {
                await SendTextAsync(text);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Ошибка отправки уведомления в telegram");
            }
        }

        /// <summary>
        /// Lets the bot stand in for e-mail (the file logger's error reports): the address is not
        /// used, subject and message go to every chat as one text.
        /// </summary>
        public Task SendAsync(string email, string subject, string message)
        {
            // For example, subject "Error" and message "Disk full" are sent as "Error", a newline,
            // then "Disk full".
            return SendTextSafeAsync(subject + "\n" + message);
        }

        public void SendTextSafe(string text)
        {
            try
            {
                SendText(text);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Ошибка отправки уведомления в telegram");
            }
        }
    }
}
