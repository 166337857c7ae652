/*
 * Builds one UTF-8 HTML message from the configured sender and sends it to a single recipient.
 * Each call creates its own SmtpClient. The injected configuration is read on every send, so later
 * changes to it apply to later sends. Credentials are attached only when a user name is set;
 * otherwise the server is contacted without authentication.
 */
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;

namespace Ralvelor.ServiceKit.EmailService
{
    /// <summary>
    /// Sends HTML mail over SMTP with the configured server and sender.
    /// </summary>
    public class EmailSender : IEmailSender
    {
        private readonly IEmailConfiguration _emailConfiguration;

        public EmailSender(IEmailConfiguration emailConfiguration)
        {
            this._emailConfiguration = emailConfiguration;
        }

        public async Task SendAsync(string email, string subject, string message)
        {
            using var mail = new MailMessage
            {
                From = new MailAddress(_emailConfiguration.SenderEmail, _emailConfiguration.SenderName),
                Subject = subject,
                Body = message,
                IsBodyHtml = true,
                SubjectEncoding = Encoding.UTF8,
                BodyEncoding = Encoding.UTF8,
            };
            // The address string is parsed here, so an empty or malformed recipient throws before
            // any connection is opened.
            mail.To.Add(email);

            using var client = new SmtpClient(_emailConfiguration.SmtpServer, _emailConfiguration.SmtpPort)
            {
                EnableSsl = _emailConfiguration.EnableSsl,
            };
            if (!string.IsNullOrEmpty(_emailConfiguration.SmtpUsername))
                client.Credentials = new NetworkCredential(_emailConfiguration.SmtpUsername, _emailConfiguration.SmtpPassword);

            // The message and client are disposed only after this await finishes.
            await client.SendMailAsync(mail);
        }
    }
}
