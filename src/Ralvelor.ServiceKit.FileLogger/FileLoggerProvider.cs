/*
 * Hands out loggers for a factory: each category gets a new FileLogger built from the same
 * configuration section and mail sender, so all categories write to one path template.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Ralvelor.ServiceKit.EmailService;

namespace Ralvelor.ServiceKit.FileLogger
{
    public class FileLoggerProvider : ILoggerProvider
    {
        private IConfigurationSection config;
        private IEmailSender email;

        public FileLoggerProvider(IConfigurationSection config, IEmailSender emailSender)
        {
            this.config = config;
            this.email = emailSender;
        }

        public ILogger CreateLogger(string categoryName)
        {
            return new FileLogger(config, email);
        }

        public void Dispose()
        {
        }
    }
}
