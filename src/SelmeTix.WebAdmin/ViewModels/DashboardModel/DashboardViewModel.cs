using SelmeTix.Data.Model.DashboardModel;

namespace SelmeTix.WebAdmin.ViewModels.DashboardModel
{
    /// <summary>
    /// The layout items kept in Dashboard.Settings as JSON.
    /// </summary>
    public class DashboardViewModel
    {
        public List<DashboardItem> Items { get; set; } = new();
    }

    public class DashboardItem
    {
        public DashboardItemType type { get; set; }
        public string height { get; set; }
        public string width { get; set; }
        public string x { get; set; }
        public string y { get; set; }
    }

    public enum DashboardItemType
    {
        line,
    }

    /// <summary>
    /// A widget of the layout view with the id it is shown under.
    /// </summary>
    public class WidgetViewModel
    {
        public Guid Uid { get; set; }
        public DashboardWidget Widget { get; set; }

        public WidgetViewModel(Guid uid, DashboardWidget widget)
        {
            Uid = uid;
            Widget = widget;
        }
    }

    public class WidgetTemplateModel
    {
    }
}
