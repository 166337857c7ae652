using SelmeTix.Data;
using Microsoft.Extensions.Logging;

namespace SelmeTix.WebClient.ViewModels.WidgetViewModel
{
    /// <summary>
    /// What the widgets of one request share: the database context.
    /// </summary>
    public class WidgetContainerViewModel
    {
        public AppDbContext Context { get; }

        public WidgetContainerViewModel(AppDbContext context, ILogger logger)
        {
            Context = context;
        }
    }
}
