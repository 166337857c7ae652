/*
 * Registers a FileLoggerProvider, built from the given configuration section and mail sender, on a
 * logger factory, and returns the factory so calls can chain.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Ralvelor.ServiceKit.EmailService;

namespace Ralvelor.ServiceKit.FileLogger
{
    public static class FileLoggerExtensions
    {
        public static ILoggerFactory AddFile(this ILoggerFactory factory, IConfigurationSection config, IEmailSender emailSender)
        {
            factory.AddProvider(new FileLoggerProvider(config, emailSender));
            return factory;
        }
    }
}
