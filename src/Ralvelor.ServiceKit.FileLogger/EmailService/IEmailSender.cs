using System.Threading.Tasks;

namespace Ralvelor.ServiceKit.EmailService
{
    /// <summary>
    /// Sends one message with a subject and an HTML body to the given address.
    /// </summary>
    public interface IEmailSender
    {
        Task SendAsync(string email, string subject, string message);
    }
}
