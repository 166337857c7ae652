using System.Threading.Tasks;
using Ralvelor.ServiceKit.EmailService;

namespace Ralvelor.ServiceKit.TelegramBotService
{
    /// <summary>
    /// Sends one text to every configured chat; the Safe variants log and swallow errors instead of
    /// throwing. As an IEmailSender it takes the file logger's error reports (Startup passes it to AddFile).
    /// </summary>
    public interface ITelegramBotSender : IEmailSender
    {
        Task SendTextAsync(string text);

        Task SendTextSafeAsync(string text);

        void SendText(string text);

        void SendTextSafe(string text);
    }
}
