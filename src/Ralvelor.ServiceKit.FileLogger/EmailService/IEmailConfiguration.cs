/*
 * Settings that EmailSender reads on every send: the SMTP endpoint and TLS switch, an optional
 * login, and the From address and display name.
 */
namespace Ralvelor.ServiceKit.EmailService
{
    public interface IEmailConfiguration
    {
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public bool EnableSsl { get; set; }
        /// <summary>
        /// An empty user name sends without authentication.
        /// </summary>
        public string SmtpUsername { get; set; }
        /// <summary>
        /// Read only when SmtpUsername is non-empty.
        /// </summary>
        public string SmtpPassword { get; set; }
        public string SenderEmail { get; set; }
        public string SenderName { get; set; }
    }
}
