/*
 * Hosts the client site in memory with WebApplicationFactory, pointing its connection string at a
 * fresh SQLite file and setting the admin password through configuration. The constructor reads
 * Services, which builds the host and so applies ConfigureWebHost first. It then seeds the
 * database through the app's own DbContext and UserManager. Seeding runs in order: queries record
 * their ids and attribute ids by name in _ids, dashboards add theirs, and widgets then look both
 * up, so a widget can only name queries and attributes that were seeded before it.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;

namespace SelmeTix.WebClient.Tests;

/// <summary>
/// The client site as Startup joins it, on its own SQLite file, filled as the admin site would:
/// a Memory source with JSON rows, dashboards, templates, themes, widgets, roles and users.
/// </summary>
public class SiteFixture : WebApplicationFactory<Program>
{
    /// <summary>
    /// Each fixture instance gets a unique file, so test classes with their own fixture never share
    /// a database. The file is deleted in Dispose.
    /// </summary>
    readonly string _db = Path.Combine(Path.GetTempPath(), $"selmetix-client-{Guid.NewGuid()}.db");
    /// <summary>
    /// Maps seeded names to ids: query names, attribute names such as Sales.Amount, and dashboard
    /// and widget names. Keys are case-sensitive, so the Cache query and the cache widget are
    /// separate entries.
    /// </summary>
    readonly Dictionary<string, Guid> _ids = new();

    /// <summary>
    /// The same password is given to the admin configuration and to every seeded user.
    /// </summary>
    public const string Password = "Test#2024pass";

    /// <summary>
    /// Throws KeyNotFoundException for a name that was never seeded.
    /// </summary>
    public Guid this[string name] => _ids[name];

    public SiteFixture()
    {
        // Reading Services starts the host, so the configuration override is already in place when
        // seeding begins.
        using var scope = Services.CreateScope();
        Seed(scope.ServiceProvider.GetRequiredService<AppDbContext>(), scope.ServiceProvider);
    }

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        // Replaces the connection string and the admin password in memory, for this host only.
        builder.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:DefaultConnection"] = $"Data Source={_db}",
            ["AdminPassword"] = Password,
        }));
    }

    /// <summary>
    /// With follow set to false the caller sees 302 responses instead of their targets. The factory
    /// client still keeps cookies between requests.
    /// </summary>
    public HttpClient Client(bool follow = true) =>
        CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = follow });

    public async Task<HttpClient> SignedIn(string user)
    {
        // Redirects are not followed so that the login answer itself can be checked.
        var client = Client(false);
        var page = await client.GetStringAsync("/Account/Login");
        // The antiforgery token is scraped from the login form's hidden input and posted back with
        // the credentials, as Razor Pages requires for form posts.
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var answer = await client.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["UserName"] = user, ["Password"] = Password, ["__RequestVerificationToken"] = token,
        }));
        // A redirect is taken as a successful sign-in, and the returned client then carries the
        // auth cookie.
        Assert.Equal(System.Net.HttpStatusCode.Redirect, answer.StatusCode);
        return client;
    }

    /// <summary>
    /// handler=Data of the widget, with the filter text when given.
    /// </summary>
    public async Task<HttpResponseMessage> Data(string widget, string? filter = null) =>
        await Client().PostAsync($"/Ajax/Index?handler=Data&id={this[widget]}",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["filter"] = filter ?? "" }));

    /// <summary>
    /// The HTML is entity-decoded and trimmed, so tests can compare plain text such as the currency
    /// suffix.
    /// </summary>
    public async Task<string> DataText(string widget, string? filter = null) =>
        WebUtility.HtmlDecode(await (await Data(widget, filter)).Content.ReadAsStringAsync()).Trim();

    /// <summary>
    /// Serializes the rows as a JSON array of string arrays, with the header row first. This is the
    /// Data format stored on the Memory queries.
    /// </summary>
    public static string Rows(params string[][] rows) => System.Text.Json.JsonSerializer.Serialize(rows);

    void Seed(AppDbContext db, IServiceProvider services)
    {
        // Schedule dates are taken relative to today, so the active, future and past rows stay
        // correct on any day the tests run.
        var today = DateTime.Today;
        // A single Memory-driver source holds all queries, with their rows stored inline as JSON.
        var source = new Source { Name = "Memory", Connector = new SourceConnector { Name = "memory", Driver = SourceDriver.Memory } };
        db.Sources.Add(source);
        // Only Amount and Qty are given types. The other columns become String attributes of the
        // Measure kind.
        Query(db, source, "Sales", Rows(
            ["Region", "Product", "Channel", "Month", "Amount", "Qty"],
            ["North", "A", "Web", "2024-01", "100", "1"],
            ["North", "B", "Shop", "2024-02", "200", "2"],
            ["South", "A", "Web", "2024-01", "50", "3"],
            ["South", "A", "Shop", "2024-02", "25", "4"],
            ["East", "C", "Web", "2024-03", "10", "5"]),
            ("Amount", AiDbType.Double), ("Qty", AiDbType.Integer));
        Query(db, source, "Cache", Rows(["Value"], ["7"]), ("Value", AiDbType.Double));
        Query(db, source, "Shops", Rows(["Shop", "Kind", "Qty", "Amount"], ["O'Brien", "A", "5", "10"],
            ["Lee", "A", "1", "100"], ["Lee", "B", "2", "200"], ["Kay", "A", "3", "50"], ["Kay", "A", "4", "25"]),
            ("Qty", AiDbType.Integer), ("Amount", AiDbType.Double));
        // Now spans all of today inside a course running ten days either side. Tomorrow falls on
        // the next day, and Past falls on the day before with empty course dates.
        Query(db, source, "Расписание", Rows(
            ["Предмет", "Дата", "Начало", "Окончание", "Дата_начала_курса", "Дата_окончания_курса"],
            ["Now", $"{today:yyyy-MM-dd}", "00:00:00", "23:59:59", $"{today.AddDays(-10):yyyy-MM-dd}", $"{today.AddDays(10):yyyy-MM-dd}"],
            ["Tomorrow", $"{today.AddDays(1):yyyy-MM-dd}", "00:00:00", "23:59:59", $"{today.AddDays(-1):yyyy-MM-dd}", $"{today.AddDays(1):yyyy-MM-dd}"],
            ["Past", $"{today.AddDays(-1):yyyy-MM-dd}", "00:00:00", "23:59:59", "", ""]));

        // The template's two cradle divs are the targets named by each widget's TemplateCradle.
        db.DashboardTemplates.Add(new DashboardTemplate { Name = "tpl", Content = "<div id=\"cradle-top\"></div><div id=\"cradle-main\"></div>", CSS = ".tpl-css-marker{}" });
        db.DashboardThemes.Add(new DashboardTheme { Name = "theme", CssText = ".theme-css-marker{color:red}" });
        // The open dashboard allows anonymous access; roles does not and is linked to the Analyst
        // role further below.
        var open = Dashboard(db, "open", 1, true);
        var roles = Dashboard(db, "roles", 2, false);
        // The dashboards are saved before any widget references them.
        db.SaveChanges();

        Widget(db, open, "text", WidgetType.Text, null, "cradle-top");
        Widget(db, open, "inactive", WidgetType.Text, null, "cradle-top", active: false);
        Widget(db, roles, "roles-text", WidgetType.Text, null, null);
        // Each item tuple holds an attribute name, an aggregate, a sort and a DataFormat. The
        // query prefix of the first item selects the widget's query.
        Widget(db, open, "sum", WidgetType.Value, null, "cradle-main", ("Sales.Amount", "SUM", 0, "{0:N0} руб"));
        Widget(db, open, "count", WidgetType.Value, null, "cradle-main", ("Sales.Region", "COUNT", 0, "{0} шт"));
        Widget(db, open, "avg", WidgetType.Value, null, "cradle-main", ("Sales.Amount", "AVG", 0, "{0:N0} руб"));
        Widget(db, open, "uniques", WidgetType.Value, null, "cradle-main", ("Sales.Region", "UNIQUES", 0, "{0} шт"));
        // Features holds widget-specific JSON, such as a subtype, TopN, MoreAfter or
        // PublishEvents, stored as given.
        Widget(db, open, "speed", WidgetType.Value, "{\"WidgetSubType\":\"Speedometer\"}", "cradle-main", ("Sales.Qty", "SUM", 0, null));
        Widget(db, open, "grid", WidgetType.Grid, "{\"TopN\":4,\"MoreAfter\":2}", "cradle-main",
            ("Sales.Region", null, AiDbColumnSort.Asc, null), ("Sales.Amount", null, AiDbColumnSort.Desc, null));
        Widget(db, open, "grouped", WidgetType.Grid, "{\"PublishEvents\":[\"Sales.Region\"]}", "cradle-main",
            ("Sales.Region", null, AiDbColumnSort.Asc, null), ("Sales.Amount", "SUM", 0, "{0:N0}"));
        Widget(db, open, "shops", WidgetType.Grid, "{\"PublishEvents\":[\"Shops.Shop\"]}", "cradle-main", ("Shops.Shop", null, AiDbColumnSort.Asc, null),
            ("Shops.Amount", "AVG", 0, "{0:N2}"), ("Shops.Qty", "MIN", 0, "{0:N0}"), ("Shops.Kind", "UNIQUES", 0, "{0}"));
        Widget(db, open, "schedule", WidgetType.Grid, "{\"WidgetSubType\":\"Schedule\"}", "cradle-main",
            ("Расписание.Предмет", null, 0, null), ("Расписание.Дата", null, AiDbColumnSort.Asc, null));
        Widget(db, open, "cache", WidgetType.Value, null, "cradle-main", ("Cache.Value", "SUM", 0, null));
        Widget(db, open, "bar", WidgetType.Bar, null, "cradle-main", ("Sales.Month", null, 0, null), ("Sales.Amount", null, 0, null));
        Widget(db, open, "bar-z", WidgetType.Bar, null, "cradle-main", ("Sales.Month", null, 0, null), ("Sales.Amount", null, 0, null), ("Sales.Region", null, 0, null));
        Widget(db, open, "mixed", WidgetType.Line, "{\"MixedChart\":true}", "cradle-main", ("Sales.Month", null, 0, null), ("Sales.Amount", null, 0, null), ("Sales.Channel", null, 0, null));
        Widget(db, open, "pie", WidgetType.Pie, null, "cradle-main", ("Sales.Region", null, 0, null), ("Sales.Amount", null, AiDbColumnSort.Desc, null));
        Widget(db, open, "filter", WidgetType.Filter, null, "cradle-main", ("Sales.Region", null, 0, null));
        Widget(db, open, "filter-multy", WidgetType.FilterMulty, null, "cradle-main", ("Sales.Region", null, 0, null));
        Widget(db, open, "matrix", WidgetType.Matrix, null, "cradle-main", ("Sales.Region", null, 0, null), ("Sales.Month", null, 0, null), ("Sales.Amount", "SUM", 0, "{0:N0}"));
        Widget(db, open, "card", WidgetType.Card, null, "cradle-main", ("Sales.Region", null, AiDbColumnSort.Asc, null), ("Sales.Amount", "SUM", 0, "{0:N0} руб"));
        Widget(db, open, "custom", WidgetType.Custom, null, "cradle-main", ("Sales.Region", null, 0, null));
        // Content and JsText are set on the tracked widget after it is created and are stored by
        // the following SaveChanges.
        db.DashboardWidgets.Find(this["custom"])!.Content = "<b class=\"custom-marker\"></b>";
        db.DashboardWidgets.Find(this["custom"])!.JsText = "window.customRows = rows;";
        db.SaveChanges();

        var users = services.GetRequiredService<UserManager<AppUser>>();
        // The Identity calls are blocked on with Wait and Result because the constructor cannot
        // await.
        users.CreateAsync(new AppUser { UserName = "analyst" }, Password).Wait();
        users.AddToRoleAsync(users.FindByNameAsync("analyst").Result!, BuiltinRoles.Analyst).Wait();
        users.CreateAsync(new AppUser { UserName = "plain" }, Password).Wait();
        // Links the roles dashboard to the Analyst role. First throws if that role is not yet in
        // the database.
        db.DashboardRoles.Add(new DashboardRole { DashboardId = roles, RoleId = db.Roles.First(r => r.Name == BuiltinRoles.Analyst).Id });
        db.SaveChanges();
    }

    void Query(AppDbContext db, Source source, string name, string data, params (string column, AiDbType type)[] types)
    {
        // The first JSON row is the header that names the columns.
        var columns = System.Text.Json.JsonSerializer.Deserialize<List<List<string>>>(data)![0];
        // Each column becomes an attribute named query.column. A listed column gets AttrType Data
        // and its listed type, or String when the lookup yields Unknown. An unlisted column gets
        // Measure and String.
        var query = new SourceQuery { Name = name, Source = source, Data = data, Attrs = columns.Select(c => new SourceQueryAttr
        {
            Name = $"{name}.{c}", Title = c,
            DataType = types.FirstOrDefault(t => t.column == c).type is var t && t != AiDbType.Unknown ? t : AiDbType.String,
            AttrType = types.Any(t => t.column == c) ? AiDbColumnType.Data : AiDbColumnType.Measure,
        }).ToList() };
        db.SourceQueries.Add(query);
        // Saved immediately so the generated ids can be recorded.
        db.SaveChanges();
        // Attribute ids are keyed by their full name, which Widget uses to link its items.
        foreach (var attr in query.Attrs) _ids[attr.Name] = attr.Id;
        _ids[name] = query.Id;
    }

    Guid Dashboard(AppDbContext db, string name, int number, bool anonymous)
    {
        var dashboard = new Dashboard { Name = name, Title = $"{name}-title", Number = number, Published = true, AllowAnonymous = anonymous, Template = "tpl", Theme = "theme" };
        db.Dashboards.Add(dashboard);
        // The id is assigned in code rather than by the database, so it can be returned and
        // recorded before SaveChanges.
        return _ids[name] = dashboard.Id = Guid.NewGuid();
    }

    /// <summary>
    /// Seeds an active widget by passing true for the active flag.
    /// </summary>
    void Widget(AppDbContext db, Guid dashboard, string name, WidgetType type, string? features, string? cradle,
        params (string attr, string? aggregate, AiDbColumnSort sort, string? format)[] items) =>
        Widget(db, dashboard, name, type, features, cradle, true, items);

    void Widget(AppDbContext db, Guid dashboard, string name, WidgetType type, string? features, string? cradle, bool active,
        params (string attr, string? aggregate, AiDbColumnSort sort, string? format)[] items)
    {
        // OrderNum is the current size of _ids, which grows with every seeded entry and keeps
        // widgets in seeding order. A widget without items gets no query. Otherwise the part
        // before the first dot of the first item names the query. Each item links to its attribute
        // id by name and keeps its position as OrderNum.
        var widget = new DashboardWidget
        {
            Id = Guid.NewGuid(), Name = name, Title = $"{name}-title", DashboardId = dashboard, WidgetType = type, IsActive = active, IsVisible = true,
            TemplateCradle = cradle, OrderNum = _ids.Count, Features = features,
            QueryId = items.Length > 0 ? _ids[items[0].attr.Split('.')[0]] : null,
            Items = items.Select((r, i) => new DashboardWidgetItem
            {
                Name = r.attr, SourceQueryItemId = _ids[r.attr], Aggregate = r.aggregate, Sort = r.sort, DataFormat = r.format, OrderNum = i,
            }).ToList(),
        };
        db.DashboardWidgets.Add(widget);
        db.SaveChanges();
        _ids[name] = widget.Id;
    }

    protected override void Dispose(bool disposing)
    {
        // The host is disposed first, so the SQLite file is no longer open when it is deleted.
        base.Dispose(disposing);
        File.Delete(_db);
    }
}
