using System.Threading.Tasks;

namespace Ralvelor.ServiceKit.TelegramBotService
{
    /// <summary>
    /// Sends one text to every configured chat; the Safe variants log and swallow errors instead of
    /// throwing.
    /// </summary>
    public interface ITelegramBotSender
    {
        Task SendTextAsync(string text);

        Task SendTextSafeAsync(string text);

        void SendText(string text);

        void SendTextSafe(string text);
    }
}
