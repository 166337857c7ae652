/*
 * Checks the JSON and HTML that the Ajax Data handler returns for the chart, pie, filter, matrix,
 * card and custom widgets seeded by SiteFixture. Json parses a widget's decoded output, and
 * Strings flattens a JSON array to text so expected values can be compared as strings. Every
 * expected figure is traced from the five seeded Sales rows.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SelmeTix.WebClient.Tests;

/// <summary>
/// Issue 7: charts, pie, filters and the filter path, matrix, card and custom widgets.
/// </summary>
public class WidgetTests : IClassFixture<SiteFixture>
{
    readonly SiteFixture _site;

    public WidgetTests(SiteFixture site)
    {
        _site = site;
    }

    /// <summary>
    /// Throws a JsonException if the widget answers with HTML instead of JSON.
    /// </summary>
    async Task<JsonElement> Json(string widget) => JsonDocument.Parse(await _site.DataText(widget)).RootElement;

    /// <summary>
    /// ToString on a numeric element gives its raw text, so numbers and strings compare the same
    /// way.
    /// </summary>
    static string[] Strings(JsonElement array) => array.EnumerateArray().Select(r => r.ToString()).ToArray();

    [Fact]
    public async Task Chart_SeriesAndSortedXaxis()
    {
        var bar = await Json("bar");
        // The x axis lists the distinct months in ascending order. The single series sums Amount
        // per month: 100+50 = 150, then 200+25 = 225, then 10.
        Assert.Equal(["2024-01", "2024-02", "2024-03"], Strings(bar.GetProperty("xaxis")));
        var serie = Assert.Single(bar.GetProperty("series").EnumerateArray());
        Assert.Equal(("Amount", "150,225,10"), (serie.GetProperty("name").GetString(), string.Join(",", Strings(serie.GetProperty("data")))));

        // A third item splits the data into one series per region, ordered by name, with 0 for
        // each month in which the region has no row.
        var byZ = (await Json("bar-z")).GetProperty("series").EnumerateArray()
            .Select(r => r.GetProperty("name").GetString() + ":" + string.Join(",", Strings(r.GetProperty("data"))));
        Assert.Equal(["East:0,0,10", "North:100,200,0", "South:50,25,0"], byZ);

        // The MixedChart feature yields two series here, typed column and then line.
        var mixed = (await Json("mixed")).GetProperty("series").EnumerateArray().Select(r => r.GetProperty("type").GetString());
        Assert.Equal(["column", "line"], mixed);
    }

    [Fact]
    public async Task Pie_SumsPerLabelInLastItemSort()
    {
        // Labels and series come back as JSON text nested inside the JSON. Amounts are summed per
        // region, North 300, South 75 and East 10, in the Desc order of the Amount item.
        var pie = await Json("pie");
        Assert.Equal("[\"North\",\"South\",\"East\"]", pie.GetProperty("labels").GetString());
        Assert.Equal("[300.0,75.0,10.0]", pie.GetProperty("series").GetString());
    }

    [Theory]
    [InlineData("filter", false)]
    [InlineData("filter-multy", true)]
    public async Task Filter_DistinctValues(string widget, bool multiple)
    {
        var html = await _site.DataText(widget);
        // The options are the distinct regions in ascending order. Only the FilterMulty type
        // renders a multiple select, and a change sends a Sales.Region event from the widget's id.
        Assert.Equal(["East", "North", "South"], Regex.Matches(html, "<option value=\"(\\w+)\"").Select(m => m.Groups[1].Value));
        Assert.Equal(multiple, html.Contains("multiple=\"multiple\""));
        Assert.Contains($"sendEvent('{_site[widget]}', 'Sales.Region'", html);
    }

    [Theory]
    [InlineData("[{\"key\":\"Sales.Region\",\"values\":[\"North\"]}]", "North,North")]
    [InlineData("[{\"key\":\"Sales.Region\",\"type\":\"Equal\",\"values\":[\"North\",\"East\"]}]", "East,North,North")]
    [InlineData("[{\"key\":\"Sales.Month\",\"type\":\"GreaterThanOrEqual\",\"values\":[\"2024-02\"]}]", "East,North,South")]
    [InlineData("[]", "East,North,North,South")]
    public async Task Filter_NarrowsSubscribedGrid(string filter, string regions)
    {
        // The filter is posted as a list of JSON conditions on attributes, and the grid keeps TopN
        // 4 of the matching rows. North alone gives its two rows, and adding East puts East first
        // by the sort. Months from the second onward keep the 200, 25 and 10 rows, and an empty
        // list filters nothing.
        var html = await _site.DataText("grid", filter);
        Assert.Equal(regions, string.Join(",", Regex.Matches(html, ">(East|North|South)<").Select(m => m.Groups[1].Value)));
    }

    [Fact]
    public async Task Matrix_PivotWithTotals()
    {
        // Whitespace is collapsed so that row markup can be matched as a single line.
        var html = Regex.Replace(await _site.DataText("matrix"), "\\s+", " ");
        Assert.Contains("<th class=\"text-end\">2024-01</th> <th class=\"text-end\">2024-02</th> <th class=\"text-end\">2024-03</th>", html);
        // North has no third-month row, so that cell is empty, and its row total of 100+200 = 300
        // is bold. The totals row sums each month to 150, 225 and 10, and everything to 385.
        Assert.Contains("<th>North</th> <td class=\"text-end\">100</td> <td class=\"text-end\">200</td> <td class=\"text-end\"></td> <td class=\"text-end fw-bold\">300</td>", html);
        Assert.Contains("<th>Итого</th> <td class=\"text-end\">150</td> <td class=\"text-end\">225</td> <td class=\"text-end\">10</td> <td class=\"text-end\">385</td>", html);
    }

    [Fact]
    public async Task Card_OneCardPerGroupedRow()
    {
        // Grouped by the sorted Region item with summed Amount, this gives one card each for East
        // 10, North 300 and South 75, formatted by the item's DataFormat.
        var html = await _site.DataText("card");
        Assert.Equal(["East", "10 руб", "North", "300 руб", "South", "75 руб"], Regex.Matches(html, "class=\"fs-5\">([^<]+)<").Select(m => m.Groups[1].Value));
        Assert.Equal(3, Regex.Matches(html, "class=\"card\"").Count);
    }

    [Fact]
    public async Task Custom_ContentScriptAndRows()
    {
        // The custom widget returns its stored markup and script, plus a call with the widget id
        // and its rows as JSON objects keyed by attribute name.
        var html = await _site.DataText("custom");
        Assert.Contains("<b class=\"custom-marker\"></b>", html);
        Assert.Contains("window.customRows = rows;", html);
        Assert.Contains($"('{_site["custom"]}', [{{\"Sales.Region\":\"North\"}},", html);
    }
}
