/*
 * Drives the admin site's dashboard pages over HTTP and checks the results in its database. All
 * tests share one AdminSite through the site collection, so each uses its own dashboard and widget
 * names, and the Single lookups by name depend on that. CreateDashboard and SaveWidget post the
 * forms a browser would and read the new identifiers back from the database. Widgets reloads a
 * dashboard's widgets with their items and filters, ordered by name, soft-deleted ones included.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Database.Model;

namespace SelmeTix.WebAdmin.Tests;

/// <summary>
/// Issue 5: dashboards, widgets, layout view, roles, templates, themes, recycle bin.
/// </summary>
[Collection("site")]
public class DashboardTests
{
    private readonly AdminSite site;

    public DashboardTests(AdminSite site) => this.site = site;

    private async Task<Guid> CreateDashboard(string name, string template = "")
    {
        // An empty Guid as the id asks for a new dashboard. save_close ends in a redirect to its
        // Details page, which the Location check reads.
        var response = await site.Post("/Dashboards/Item", ("Dashboard.Id", Guid.Empty.ToString()), ("Dashboard.Name", name), ("Dashboard.Title", name + " title"),
            ("Dashboard.Number", "1"), ("Dashboard.Template", template), ("action", "save_close"));
        var id = site.Db(db => db.Dashboards.Single(r => r.Name == name).Id);
        Assert.Equal($"/Dashboards/Details?id={id}", response.Headers.Location.OriginalString);
        return id;
    }

    /// <summary>
    /// Saves a widget through the posted form: two attributes of the query and one filter.
    /// </summary>
    private async Task<Guid> SaveWidget(Guid dashboard, string name, Guid query, string cradle = "")
    {
        // Attributes are sorted by name, and the form uses the third and the first, so the query
        // needs at least three. For the Stock query these are Stock.Region and Stock.Amount, as
        // the widget test shows.
        var attrs = site.Db(db => db.SourceQueryAttrs.Where(r => r.QueryId == query).OrderBy(r => r.Name).Select(r => r.Id).ToList());
        // Each widget-attr value names a row key, and that row's fields follow as
        // widget-attr-{key}-item, -order, -aggregate and -sort; filters use the same pattern. Row
        // a sorts ascending without an aggregate, row b sums without sorting, and the filter keeps
        // North.
        await site.Post("/Dashboards/Widget", ("DashboardWidget.Id", Guid.Empty.ToString()), ("Dashboard.Id", dashboard.ToString()), ("DashboardWidget.Name", name),
            ("DashboardWidget.WidgetType", ((int)WidgetType.Grid).ToString()), ("DashboardWidget.QueryId", query.ToString()), ("DashboardWidget.TemplateCradle", cradle),
            ("DashboardWidget.IsActive", "true"), ("DashboardWidget.IsVisible", "true"),
            ("widget-attr", "a"), ("widget-attr-a-item", attrs[2].ToString()), ("widget-attr-a-order", "1"), ("widget-attr-a-aggregate", ""), ("widget-attr-a-sort", "Asc"),
            ("widget-attr", "b"), ("widget-attr-b-item", attrs[0].ToString()), ("widget-attr-b-order", "2"), ("widget-attr-b-aggregate", "SUM"), ("widget-attr-b-sort", "None"),
            ("widget-filter", "f"), ("widget-filter-f-item", attrs[2].ToString()), ("widget-filter-f-value", "North"), ("action", "save_close"));
        return site.Db(db => db.DashboardWidgets.Single(r => r.Name == name && r.DashboardId == dashboard).Id);
    }

    private List<DashboardWidget> Widgets(Guid dashboard) => site.Db(db => db.DashboardWidgets.Include(r => r.Items).Include(r => r.Filters)
        .Where(r => r.DashboardId == dashboard).OrderBy(r => r.Name).ToList());

    [Fact]
    public async Task Dashboards_PublishListCopyExportImportAndDeleteWidget()
    {
        var query = await SourceTests.CreateCsvQuery(site, "Orders");
        // GenerateAttrs with OnlyDbColumns creates the query attributes that SaveWidget picks
        // from.
        await site.Get($"/SourceModel/SourceQueries/Details?id={query}&handler=GenerateAttrs&schemeMode=OnlyDbColumns");
        var id = await CreateDashboard("Sales board");
        await site.Post("/Dashboards/Index", ("itemid", id.ToString()), ("action", "togglepublished"));
        Assert.True(site.Db(db => db.Dashboards.Single(r => r.Id == id).Published));

        var kept = await SaveWidget(id, "Grid one", query);
        var gone = await SaveWidget(id, "Grid two", query);
        // The second widget is soft-deleted directly in the database, so the copy below must skip
        // it.
        site.Db(db => { db.DashboardWidgets.Single(r => r.Id == gone).IsDeleted = true; return db.SaveChanges(); });
        Assert.Contains("Grid one", await site.Get($"/Dashboards/Details?id={id}"));

        var copied = await site.Admin.GetAsync($"/Dashboards/Details?handler=CreateCopy&id={id}");
        // The copy's title gets a copy suffix, and it starts unpublished. It is numbered one above
        // the highest other live dashboard, and only the live widget is copied, with its two items
        // and one filter.
        var copy = site.Db(db => db.Dashboards.Single(r => r.Title == "Sales board title copy"));
        Assert.Equal($"/Dashboards/Details?id={copy.Id}", copied.Headers.Location.OriginalString);
        Assert.False(copy.Published);
        Assert.Equal(site.Db(db => db.Dashboards.Where(r => !r.IsDeleted && r.Id != copy.Id).Max(r => r.Number)) + 1, copy.Number);
        var copyWidget = Assert.Single(Widgets(copy.Id));
        Assert.Equal(("Grid one", 2, 1), (copyWidget.Name, copyWidget.Items.Count, copyWidget.Filters.Count));

        var json = await site.Get($"/Dashboards/Details?handler=ExportConfig&id={copy.Id}");
        var target = await CreateDashboard("Imported board");
        // The target already holds a widget, yet after the upload its widgets match the copy's, so
        // an import replaces rather than adds.
        await SaveWidget(target, "Replaced", query);
        var upload = new MultipartFormDataContent();
        var file = new StringContent(json);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        // The file goes in the UploadFile field as JSON, and a successful import answers with a
        // redirect.
        upload.Add(file, "UploadFile", "board.json");
        Assert.Equal(HttpStatusCode.Redirect, (await site.Post($"/Dashboards/Details?handler=UploadConfig&id={target}", upload)).StatusCode);
        Assert.Equal(Widgets(copy.Id).Select(r => (r.Name, r.WidgetType, r.QueryId, r.IsActive, r.Items.Count, r.Filters.Count)),
            Widgets(target).Select(r => (r.Name, r.WidgetType, r.QueryId, r.IsActive, r.Items.Count, r.Filters.Count)));

        // DeleteWidgetConfirmed removes the row itself: the kept widget disappears, while the
        // soft-deleted one is still listed.
        await site.Get($"/Dashboards/Details?handler=DeleteWidgetConfirmed&id={kept}");
        Assert.Equal(new[] { "Grid two" }, Widgets(id).Select(r => r.Name));
    }

    [Fact]
    public async Task Widgets_SaveWithAttributesAndFilter_CopyAndSortInCradle()
    {
        var query = await SourceTests.CreateCsvQuery(site, "Stock");
        await site.Get($"/SourceModel/SourceQueries/Details?id={query}&handler=GenerateAttrs&schemeMode=OnlyDbColumns");
        var id = await CreateDashboard("Widget board");
        var first = await SaveWidget(id, "First", query, "left");
        var widget = Widgets(id).Single();
        // Items come back in posted order: the region attribute sorted ascending with no
        // aggregate, then the amount attribute summed. SUM maps to Sum and an empty aggregate to
        // None.
        Assert.Equal(new[] { ("Stock.Region", AiDbColumnSort.Asc, AiDbColumnAggrFunction.None), ("Stock.Amount", AiDbColumnSort.None, AiDbColumnAggrFunction.Sum) },
            widget.Items.OrderBy(r => r.OrderNum).Select(r => (site.Db(db => db.SourceQueryAttrs.Find(r.SourceQueryItemId).Name), r.Sort, r.AggrFunction)));
        Assert.Equal("North", Assert.Single(widget.Filters).Value);
        Assert.Contains("Stock.Region", await site.Get($"/Dashboards/Widget?id={first}&dashboardId={id}"));
        // WidgetAttrItem renders one attribute row, the fragment that carries the widget-attr
        // fields.
        Assert.Contains("widget-attr", await site.Get($"/Dashboards/Widget?handler=WidgetAttrItem&sourceattr={widget.Items[0].SourceQueryItemId}"));

        // A widget copy gets a _copy suffix and starts inactive. It keeps its items, filter and
        // cradle, and takes order number 2.
        await site.Get($"/Dashboards/Widget?handler=CreateCopy&id={first}");
        var copy = Widgets(id).Single(r => r.Name == "First_copy");
        Assert.Equal((false, 2, 1, "left", 2), (copy.IsActive, copy.Items.Count, copy.Filters.Count, copy.TemplateCradle, copy.OrderNum));

        var third = await SaveWidget(id, "Third", query, "left");
        // SortWidgetItemAfter moves the third widget directly behind the first within the left
        // cradle, which pushes the copy to the end.
        await site.Post("/Dashboards/Ajax?handler=SortWidgetItemAfter", ("dashboard", id.ToString()), ("cradle", "left"), ("widget", third.ToString()), ("after", first.ToString()));
        Assert.Equal(new[] { "First", "Third", "First_copy" }, Widgets(id).OrderBy(r => r.OrderNum).Select(r => r.Name));
    }

    [Fact]
    public async Task Layout_SaveDashboardStoresPositionsAndRemovesTheOthers_CreateNewItemAddsOne()
    {
        var id = await CreateDashboard("Layout board");
        // A post without the session's token, as from another site's page, is refused.
        var foreign = await site.Admin.PostAsync("/Dashboards/Ajax?handler=CreateNewItem", new FormUrlEncodedContent(new Dictionary<string, string> { ["dashboard"] = id.ToString() }));
        // Posts made through site.Post below reach this same handler without the error.
        Assert.Equal(HttpStatusCode.BadRequest, foreign.StatusCode);
        var created = await site.Post("/Dashboards/Ajax?handler=CreateNewItem", ("dashboard", id.ToString()), ("widgetType", ((int)WidgetType.Value).ToString()));
        // CreateNewItem answers with JSON whose id property holds the new widget's identifier.
        var a = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement.GetProperty("id").GetGuid();
        await site.Post("/Dashboards/Ajax?handler=CreateNewItem", ("dashboard", id.ToString()), ("widgetType", ((int)WidgetType.Bar).ToString()));
        Assert.Equal(2, Widgets(id).Count);
        Assert.Contains("layout-item", await site.Get($"/Dashboards/View?id={id}"));

        // Only widget a is sent. Its position and size strings are stored as given, and widgets
        // missing from the array are removed, leaving one.
        var data = JsonSerializer.Serialize(new[] { new { Id = a, WidgetType = (int)WidgetType.Value, x = "10px", y = "20px", width = "300px", height = "150px" } });
        await site.Post("/Dashboards/Ajax?handler=SaveDashboard", ("dashboard", id.ToString()), ("data", data));
        var saved = Assert.Single(Widgets(id));
        Assert.Equal((a, "10px", "20px", "300px", "150px"), (saved.Id, saved.x, saved.y, saved.width, saved.height));

        // Properties returns markup for the widget named by uid, so that identifier appears in the
        // reply.
        var properties = await site.Post("/Dashboards/Ajax?handler=Properties", ("dashboard", id.ToString()), ("uid", a.ToString()), ("x", "10px"), ("WidgetType", "7"));
        Assert.Contains(a.ToString(), await properties.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Roles_PostedRolesAreGranted_OthersWithdrawn()
    {
        var id = await CreateDashboard("Role board");
        // Lists the names of the roles granted on this dashboard, sorted so the comparisons do not
        // depend on row order.
        List<string> Granted() => site.Db(db => db.DashboardRoles.Where(r => r.DashboardId == id).Join(db.Roles, r => r.RoleId, r => r.Id, (_, role) => role.Name).OrderBy(r => r).ToList());
        await site.Post("/Dashboards/Actions/DashboardRoles", ("Dashboard.Id", id.ToString()), ("roles", BuiltinRoles.Analyst), ("roles", BuiltinRoles.User));
        Assert.Equal(new[] { BuiltinRoles.Analyst, BuiltinRoles.User }, Granted());
        // A second post with only User withdraws Analyst, because each post replaces the whole set
        // of grants.
        await site.Post("/Dashboards/Actions/DashboardRoles", ("Dashboard.Id", id.ToString()), ("roles", BuiltinRoles.User));
        Assert.Equal(new[] { BuiltinRoles.User }, Granted());
        Assert.Contains("value=\"User\" id=\"role-", await site.Get($"/Dashboards/Actions/DashboardRoles?id={id}"));
    }

    [Fact]
    public async Task TemplatesAndThemes_CreateEdit_AndTheDashboardUsesItsTemplate()
    {
        // Templates and themes share one flow: posting a name without an id creates the item and
        // redirects to its page, and posting to that page updates it.
        foreach (var (page, prefix, field) in new[] { ("Templates", "DashboardTemplate", "Content"), ("Themes", "DashboardTheme", "CssText") })
        {
            var created = await site.Post($"/Dashboards/{page}/Item", ($"{prefix}.Name", "Two columns " + page), ($"{prefix}.{field}", "<div id=\"cradle-left\"></div>"));
            var url = created.Headers.Location.OriginalString;
            await site.Post(url, ($"{prefix}.Name", "Two columns " + page), ($"{prefix}.{field}", "<div id=\"cradle-left\"></div><div id=\"cradle-right\"></div>"));
            Assert.Contains("cradle-right", await site.Get(url));
        }
        // A single row with this name shows that the second post updated the template rather than
        // adding another.
        Assert.Single(site.Db(db => db.DashboardTemplates.Where(r => r.Name == "Two columns Templates").ToList()));
        Assert.Contains("Two columns Themes", await site.Get("/Dashboards/Index"));

        // The template is chosen by name, and Details wraps its content in a dsh-markup div.
        var id = await CreateDashboard("Template board", "Two columns Templates");
        Assert.Contains("<div class=\"dsh-markup\"><div id=\"cradle-left\"></div><div id=\"cradle-right\"></div></div>", await site.Get($"/Dashboards/Details?id={id}"));
    }

    [Fact]
    public async Task RecycleBin_ListsRestoresRemovesAndEmpties()
    {
        var id = await CreateDashboard("Binned board");
        await site.Post("/Dashboards/Ajax?handler=CreateNewItem", ("dashboard", id.ToString()), ("widgetType", "0"));
        await site.Post("/Dashboards/Actions/DashboardRoles", ("Dashboard.Id", id.ToString()), ("roles", BuiltinRoles.User));
        var bin = "/Manage/RecycleBin";

        // DeleteConfirmed soft-deletes, which puts the dashboard in the recycle bin.
        // RestoreConfirmed clears IsDeleted and drops it from the list.
        await site.Get($"/Dashboards/Index?handler=DeleteConfirmed&id={id}");
        Assert.Contains("Binned board", await site.Get(bin));
        await site.Get($"{bin}?handler=RestoreConfirmed&type=Dashboard&id={id}");
        Assert.False(site.Db(db => db.Dashboards.Single(r => r.Id == id).IsDeleted));
        Assert.DoesNotContain("Binned board", await site.Get(bin));

        await site.Get($"/Dashboards/Index?handler=DeleteConfirmed&id={id}");
        // RemoveConfirmed deletes the dashboard row outright, together with its widgets and role
        // grants.
        await site.Get($"{bin}?handler=RemoveConfirmed&type=Dashboard&id={id}");
        Assert.Equal((0, 0, 0), site.Db(db => (db.Dashboards.Count(r => r.Id == id), db.DashboardWidgets.Count(r => r.DashboardId == id), db.DashboardRoles.Count(r => r.DashboardId == id))));

        await site.Get($"/Dashboards/Index?handler=DeleteConfirmed&id={await CreateDashboard("Binned again")}");
        // RemoveAllConfirmed empties the bin, so no restore link remains.
        await site.Get($"{bin}?handler=RemoveAllConfirmed");
        Assert.DoesNotContain("?handler=RestoreConfirmed", await site.Get(bin));
    }
}
