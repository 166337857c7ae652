namespace Ralvelor.ServiceKit.EmailService
{
    /// <summary>
    /// SMTP settings, bound from the "EmailConfiguration" section; the parameterless constructor
    /// gives the local defaults (a mail server on this machine, port 25, no authentication).
    /// </summary>
    public class EmailConfiguration : IEmailConfiguration
    {
        public EmailConfiguration()
        {
            SmtpServer = "localhost";
            SmtpPort = 25;
            SenderEmail = "selmetix@localhost";
            SenderName = "SelmeTix";
        }

        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public bool EnableSsl { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
        public string SenderEmail { get; set; }
        public string SenderName { get; set; }
    }
}
