/*
 * Checks the client site end to end through SiteFixture, whose seeded Memory queries, dashboards
 * and widgets supply every id by name through its indexer. Page tests read /Dashboard directly.
 * Widget tests go through DataText, which posts to the Ajax Data handler and decodes the HTML. The
 * expected strings are traced from the seeded Sales rows, whose amounts are 100, 200, 50, 25 and
 * 10.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using SelmeTix.Data;

namespace SelmeTix.WebClient.Tests;

/// <summary>
/// Issue 6: access, the dashboard page, value, speedometer, grid, schedule and text widgets, cache.
/// </summary>
public class ClientSiteTests : IClassFixture<SiteFixture>
{
    readonly SiteFixture _site;

    public ClientSiteTests(SiteFixture site)
    {
        _site = site;
    }

    [Fact]
    public async Task Access_AnonymousRoleAndNoRole()
    {
        // The root page is reached with redirects followed and shows the title of the open
        // dashboard.
        var root = await _site.Client().GetAsync("/");
        Assert.Contains("open-title", await root.Content.ReadAsStringAsync());

        // Redirects are not followed so that the 302 to the login page can be seen. The roles
        // dashboard does not allow anonymous access.
        var anonymous = await _site.Client(false).GetAsync($"/Dashboard?id={_site["roles"]}");
        Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
        Assert.StartsWith("/Account/Login", anonymous.Headers.Location!.OriginalString);

        // The analyst user's role is linked to the roles dashboard, so that dashboard's Text
        // widget title renders.
        var analyst = await (await _site.SignedIn("analyst")).GetStringAsync($"/Dashboard?id={_site["roles"]}");
        Assert.Contains("roles-text-title", analyst);

        // A signed-in user without a linked role gets 404, not a redirect, for the same dashboard.
        var plain = await (await _site.SignedIn("plain")).GetAsync($"/Dashboard?id={_site["roles"]}");
        Assert.Equal(HttpStatusCode.NotFound, plain.StatusCode);
    }

    [Fact]
    public async Task Dashboard_TemplateThemeAndActiveWidgetsInCradles()
    {
        // The page inlines the template markup with its cradle divs, along with both the theme CSS
        // and the template CSS.
        var page = await _site.Client().GetStringAsync($"/Dashboard?id={_site["open"]}");
        Assert.Contains("<div id=\"cradle-top\"></div>", page);
        Assert.Contains(".theme-css-marker", page);
        Assert.Contains(".tpl-css-marker", page);
        // Each active widget is emitted as a div carrying its id and the cradle named when it was
        // seeded.
        Assert.Contains($"<div id=\"{_site["text"]}\" class=\"widget\" data-cradle=\"cradle-top\"", page);
        Assert.Contains($"<div id=\"{_site["sum"]}\" class=\"widget\" data-cradle=\"cradle-main\"", page);
        // The inactive widget's id appears nowhere on the page.
        Assert.DoesNotContain(_site["inactive"].ToString(), page);
        // Text: the widget title, drawn by the compiled Text view.
        Assert.Matches("widget-text-data[^>]*>\\s*text-title", page);
    }

    [Theory]
    [InlineData("sum", "<span>385 руб</span>")]
    [InlineData("count", "<span>5 шт</span>")]
    [InlineData("uniques", "<span>3 шт</span>")]
    [InlineData("avg", "<span>77 руб</span>")]
    public async Task Value_AggregateInDataFormat(string widget, string expected)
    {
        // Traced from the five Sales rows: the amount sum is 100+200+50+25+10 = 385, the count is
        // five rows, there are three distinct regions, and the average is 385/5 = 77. Each result
        // passes through the widget item's DataFormat.
        Assert.Equal(expected, await _site.DataText(widget));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("text")]
    public async Task Data_UnknownWidgetOrTypeWithoutDataIsBadRequest(string? widget)
    {
        // A random id matches no widget, and a Text widget has no data to return; both answer with
        // 400.
        var id = widget == null ? Guid.NewGuid() : _site[widget];
        var response = await _site.Client().GetAsync($"/Ajax/Index?handler=Data&id={id}");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task Speedometer_MinMaxValue()
    {
        // The Speedometer subtype returns JSON. The value is the sum of Qty, 1+2+3+4+5 = 15, shown
        // against a range of 0 to 100.
        var json = JsonDocument.Parse(await _site.DataText("speed")).RootElement;
        Assert.Equal((0, 100, 15.0), (json.GetProperty("min").GetInt32(), json.GetProperty("max").GetInt32(), json.GetProperty("value").GetDouble()));
    }

    [Fact]
    public async Task Grid_SortedTopNMoreAfter_GroupedWithSummary()
    {
        // Regions are sorted ascending and Amount descending within each region, and TopN 4 keeps
        // East 10, North 200, North 100 and South 50, which drops South 25. The hidden tbody rows
        // and the ↺ marker are checked as rendered for MoreAfter 2.
        var plain = await _site.DataText("grid");
        Assert.Equal(["East", "North", "North", "South"], Regex.Matches(plain, ">(East|North|South)<").Select(m => m.Groups[1].Value));
        Assert.Equal(["10", "200", "100", "50"], Regex.Matches(plain, "text-end\">([0-9]+)<").Select(m => m.Groups[1].Value));
        Assert.Equal(3, Regex.Matches(plain, "page-table-tbody d-none").Count);
        Assert.Contains("↺", plain);

        // A SUM item makes the grid group by Region: East 10, North 100+200 = 300, South 50+25 =
        // 75, with a footer total of 385. Region is listed in PublishEvents, so each row sends its
        // region as an event.
        var grouped = await _site.DataText("grouped");
        Assert.Equal(["East", "10", "North", "300", "South", "75"], Regex.Matches(grouped, "nowrap[^\"]*\">([^<]+)<").Take(6).Select(m => m.Groups[1].Value));
        Assert.Matches("page-table-tfoot\">(.|\\s)*>385</div>", grouped);
        Assert.Contains($"document.dashboardManager.sendEvent('{_site["grouped"]}', 'Sales.Region', 'North')", grouped);

        // Average, minimum and distinct count of the grouped rows (Kay 37.5/3/1, Lee 150/1/2, O'Brien 10/5/1).
        var shops = await _site.DataText("shops");
        // The footer averages the three group averages, (37.5+150+10)/3 = 65.83. It then shows the
        // smallest group minimum, 1, and the two distinct kinds found in the rows.
        Assert.Matches("page-table-tfoot\">\\s*<div[^>]*></div>\\s*<div[^>]*>65.83</div>\\s*<div[^>]*>1</div>\\s*<div[^>]*>2</div>", shops);
        Assert.Contains($"sendEvent('{_site["shops"]}', 'Shops.Shop', 'O\\u0027Brien')", shops);
    }

    [Fact]
    public async Task Schedule_LessonRunningNowIsActive()
    {
        var html = await _site.DataText("schedule");
        // The Now row, dated today from 00:00 to 23:59, is the first, even row and is marked
        // active. Tomorrow follows as an odd row, the row dated yesterday is left out, and a
        // progress bar is drawn.
        Assert.Matches("page-table-tbody even active\">\\s*<div[^>]*>Now<", html);
        Assert.Matches("page-table-tbody odd \">\\s*<div[^>]*>Tomorrow<", html);
        Assert.DoesNotContain("Past", html);
        Assert.Contains("progress-bar", html);
    }

    [Fact]
    public async Task ClearCash_EmptiesCache_HeatQueriesCountsVisibleWidgets()
    {
        // The first request returns the Cache query's single value, 7.
        Assert.Equal("<span>7</span>", await _site.DataText("cache"));
        // The stored data is changed directly in the database, in its own scope, without going
        // through the site.
        using (var scope = _site.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            db.SourceQueries.Find(_site["Cache"])!.Data = SiteFixture.Rows(["Value"], ["8"]);
            db.SaveChanges();
        }
        // The answer is still 7 because the widget's earlier result is served again instead of the
        // new data.
        Assert.Equal("<span>7</span>", await _site.DataText("cache"));
        // After ClearCash the next request reads the data again and shows 8.
        await _site.Client().GetAsync("/Ajax/Index?handler=ClearCash");
        Assert.Equal("<span>8</span>", await _site.DataText("cache"));

        // 19 equals the 22 seeded widgets minus the three of Text type.
        Assert.Equal("19", await _site.Client().GetStringAsync("/Ajax/Index?handler=HeatQueries"));
    }
}
