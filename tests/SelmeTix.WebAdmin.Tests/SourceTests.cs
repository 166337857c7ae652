/*
 * Drives the admin site over HTTP through the shared AdminSite fixture. It checks sign-in, then
 * creates a CSV connector, a source and a query with the same form posts a user would send. It
 * reads the stored rows back through site.Db and exercises the list, search, edit, soft delete and
 * attribute handlers of the query details page. Every test in the "site" collection shares one
 * site and one database, so each test picks its own names (Listed, Sales, GridDash) and the Single
 * lookups by name find exactly one row. CreateCsvQuery is the common setup and returns the new
 * query id that later requests put in their URLs.
 */
using System.Net;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;

namespace SelmeTix.WebAdmin.Tests;

/// <summary>
/// Issue 4: start, sign in, connections, sources, queries and attributes.
/// </summary>
[Collection("site")]
public class SourceTests
{
    /// <summary>
    /// The same AdminSite instance serves every test in the "site" collection, so rows and files
    /// written by one test remain visible to the others.
    /// </summary>
    private readonly AdminSite site;

    public SourceTests(AdminSite site) => this.site = site;

    [Fact]
    public async Task Start_SeedsRolesAndAdmin_AndSendsAnonymousToLogin()
    {
        // The response status is read directly because NewClient does not follow the redirect. An
        // anonymous request to a protected page must be sent to the Identity login page.
        var anonymous = await site.NewClient().GetAsync("/SourceModel/SourceQueries");
        Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
        Assert.StartsWith("/Identity/Account/Login", anonymous.Headers.Location.PathAndQuery);

        // Roles and the admin user are checked straight in Identity through a fresh DI scope,
        // because RoleManager and UserManager are resolved per scope.
        using var scope = site.Services.CreateScope();
        var roles = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
        foreach (var role in BuiltinRoles.Roles)
            Assert.True(await roles.RoleExistsAsync(role));
        var users = scope.ServiceProvider.GetRequiredService<UserManager<AppUser>>();
        var admin = await users.FindByNameAsync("admin");
        Assert.True(await users.IsInRoleAsync(admin, BuiltinRoles.Administrator));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task SignIn_TakesTheAdminPasswordOnly(bool right)
    {
        var client = site.NewClient();
        // The wrong case appends one character to the configured password, so only an exact match
        // is accepted.
        var response = await AdminSite.SignIn(client, "admin", right ? site.AdminPassword : site.AdminPassword + "x");
        if (right)
        {
            // A successful login answers with a redirect and leaves the auth cookie in the client.
            // The following GETs on a protected page and on the account manage page therefore
            // succeed.
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/SourceModel/SourceQueries")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Identity/Account/Manage")).StatusCode);
        }
        else
        {
            // A failed login re-renders the login page with 200 and the error text instead of
            // redirecting.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Invalid login attempt.", await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// A CSV connector, a source on it and a query over a file of the temporary data folder.
    /// </summary>
    public static async Task<Guid> CreateCsvQuery(AdminSite site, string name)
    {
        // Writes a three-column, semicolon-separated file named after the query, so different
        // tests never overwrite each other's files.
        File.WriteAllText(Path.Combine(site.DataPath, name + ".csv"), "Date;Region;Amount\n2024-01-05;North;10\n2024-02-07;South;20.5\n");
        // The connector is posted as the admin form would send it. Driver is the enum's integer
        // value, and Path is the $DataDirectory$ token followed by the fixture's data folder,
        // where the file above was written.
        await site.Post("/SourceModel/SourceConnectors/Item", ("SourceConnector.Name", name + "Conn"), ("SourceConnector.Driver", ((int)SourceDriver.CSV).ToString()),
            ("SourceConnector.Path", "$DataDirectory$/" + site.DataFolder), ("SourceConnector.Separator", ";"));
        // Ids are read back from the database by unique name, because the form post only returns a
        // redirect.
        var connector = site.Db(db => db.SourceConnectors.Single(r => r.Name == name + "Conn").Id);
        // Sources are created through the generic directory page under the DbInfobases directory,
        // which links the new connector by its id.
        await site.Post("/Directories/Edit?directory=DbInfobases", ("Name", name + "Src"), ("Connector", connector.ToString()));
        var source = site.Db(db => db.Sources.Single(r => r.Name == name + "Src").Id);
        // An empty Guid is posted as the id of a new query.
        var response = await site.Post("/SourceModel/SourceQueries/Item", ("SourceQuery.Id", Guid.Empty.ToString()), ("SourceQuery.Name", name),
            ("SourceQuery.SourceId", source.ToString()), ("SourceQuery.FileName", name + ".csv"));
        var query = site.Db(db => db.SourceQueries.Single(r => r.Name == name).Id);
        // After saving, the site redirects to the details page of the new query, carrying its id
        // in the query string.
        Assert.Equal($"/SourceModel/SourceQueries/Details?id={query}", response.Headers.Location.OriginalString);
        return query;
    }

    [Fact]
    public async Task ConnectionsSourcesQueries_AreListed_AndDeleteHidesThem()
    {
        var query = await CreateCsvQuery(site, "Listed");
        var connector = site.Db(db => db.SourceConnectors.Single(r => r.Name == "ListedConn"));
        // The connector stores the path, separator and driver exactly as they were posted.
        Assert.Equal(("$DataDirectory$/" + site.DataFolder, ";", SourceDriver.CSV), (connector.Path, connector.Separator, connector.Driver));
        var source = site.Db(db => db.Sources.Single(r => r.Name == "ListedSrc"));
        Assert.Equal(connector.Id, source.ConnectorId);

        Assert.Contains("ListedConn", await site.Get("/Directories/Index?directory=DbConnectors"));
        var sourceRow = $"directory=DbInfobases&id={source.Id}";
        // Search ignores case: the lowercase term "listed" finds ListedSrc, while an unrelated
        // term leaves the row out.
        Assert.Contains(sourceRow, await site.Get("/Directories/Index?directory=DbInfobases&search=listed"));
        Assert.DoesNotContain(sourceRow, await site.Get("/Directories/Index?directory=DbInfobases&search=nothing-like-it"));
        Assert.Contains("Listed.csv", await site.Get("/SourceModel/SourceQueries/Index"));

        // Deletes are triggered by GET requests to the list pages' handlers.
        await site.Get($"/Directories/Index?handler=Delete&directory=DbInfobases&id={source.Id}");
        await site.Get($"/Directories/Index?handler=Delete&directory=DbConnectors&id={connector.Id}");
        await site.Get($"/SourceModel/SourceQueries/Index?handler=DeleteConfirmed&id={query}");
        Assert.DoesNotContain(sourceRow, await site.Get("/Directories/Index?directory=DbInfobases"));
        Assert.DoesNotContain("ListedConn", await site.Get("/Directories/Index?directory=DbConnectors"));
        Assert.DoesNotContain("Listed.csv", await site.Get("/SourceModel/SourceQueries/Index"));
        // The query is hidden from the list, but its row stays in the database with IsDeleted set.
        Assert.True(site.Db(db => db.SourceQueries.Single(r => r.Id == query).IsDeleted));
    }

    [Fact]
    public async Task Directories_EditUpdatesAnEntry_AndAnUnknownDirectoryIsNotFound()
    {
        // Published is sent as "true" when the entry is created. The update below leaves the field
        // out, and the stored value then becomes false, just as when an unticked checkbox sends
        // nothing.
        await site.Post("/Directories/Edit?directory=Dashboards", ("Name", "GridDash"), ("Title", "Grid"), ("Number", "7"), ("Published", "true"));
        var id = site.Db(db => db.Dashboards.Single(r => r.Name == "GridDash").Id);
        // The edit form shows the stored title as its input value.
        Assert.Contains("value=\"Grid\"", await site.Get($"/Directories/Edit?directory=Dashboards&id={id}"));
        await site.Post($"/Directories/Edit?directory=Dashboards&id={id}", ("Name", "GridDash"), ("Title", "Grid 2"), ("Number", "8"));
        var dashboard = site.Db(db => db.Dashboards.Single(r => r.Id == id));
        Assert.Equal(("Grid 2", 8, false), (dashboard.Title, dashboard.Number, dashboard.Published));
        // An unknown directory name yields 404 rather than an empty list.
        Assert.Equal(HttpStatusCode.NotFound, (await site.Admin.GetAsync("/Directories/Index?directory=Nothing")).StatusCode);
    }

    [Fact]
    public async Task QueryDetails_PreviewGenerateToggleEditClearAndDeleteAttributes()
    {
        var query = await CreateCsvQuery(site, "Sales");
        var details = $"/SourceModel/SourceQueries/Details?id={query}";
        // The DbPreview handler reads the CSV through the connector and renders its rows as table
        // cells.
        var preview = await site.Get(details + "&handler=DbPreview");
        Assert.Contains("<td>North</td>", preview);
        Assert.Contains("<td>South</td>", preview);

        // GenerateAttrs with OnlyDbColumns creates one attribute per CSV column, named
        // query.column.
        await site.Get(details + "&handler=GenerateAttrs&schemeMode=OnlyDbColumns");
        // Reads every attribute of the query, including those marked deleted, ordered by name so
        // that list comparisons are stable.
        List<SourceQueryAttr> Attrs() => site.Db(db => db.SourceQueryAttrs.Where(r => r.QueryId == query).OrderBy(r => r.Name).ToList());
        Assert.Equal(new[] { "Sales.Amount", "Sales.Date", "Sales.Region" }, Attrs().Select(r => r.Name));
        Assert.Contains("Sales.Region", await site.Get(details));

        // The attribute is toggled twice: isChecked True marks it deleted and False restores it,
        // which leaves all three attributes for the edit below.
        foreach (var off in new[] { true, false })
        {
            await site.Post($"/SourceModel/SourceQueries/Details?handler=ToggleAttribute", ("query", query.ToString()), ("columnname", "Sales.Region"), ("isChecked", off.ToString()));
            Assert.Equal(off, Attrs().Single(r => r.Name == "Sales.Region").IsDeleted);
        }

        var amount = Attrs().Single(r => r.Name == "Sales.Amount");
        // The attribute form posts enum values as integers and, on success, redirects back to the
        // query's details page.
        var edited = await site.Post($"/SourceModel/SourceQueries/Attr?id={amount.Id}&queryid={query}", ("SourceQueryAttr.Name", "Sales.Amount"), ("SourceQueryAttr.Title", "Amount"),
            ("SourceQueryAttr.AttrType", ((int)AiDbColumnType.Data).ToString()), ("SourceQueryAttr.DataType", ((int)AiDbType.Double).ToString()));
        Assert.Equal(details, edited.Headers.Location.OriginalString);
        // SchemePreview shows the name, title, attribute type and data type in one row, which
        // confirms that the edit was stored.
        Assert.Contains("<td>Sales.Amount</td><td>Amount</td><td>Data</td><td>Double</td>", await site.Get(details + "&handler=SchemePreview"));

        // DeleteConfirmed on the details page takes an attribute id. The row itself disappears,
        // since Attrs no longer returns it even though Attrs ignores IsDeleted.
        await site.Get($"/SourceModel/SourceQueries/Details?handler=DeleteConfirmed&id={amount.Id}");
        Assert.Equal(new[] { "Sales.Date", "Sales.Region" }, Attrs().Select(r => r.Name));
        // ClearAttrs removes every remaining attribute of the query.
        await site.Get(details + "&handler=ClearAttrs");
        Assert.Empty(Attrs());
    }
}
