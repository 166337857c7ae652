/*
 * Tests QueryEngine end to end on small fixtures: memory, CSV, Excel and PostgreSQL sources,
 * scheme modes, load reuse and expiry, formulas, grouping, sorting, filtering and the filter
 * cache. Each test first saves a SourceQuery with its connector and attributes through the Query
 * helper, then reads it back with engine.DataSet by id or by query. The shared AiDb and
 * AppDbContext outlive a single engine, so a test can inspect which tables were loaded. Expected
 * numbers are derived from the fixed Rows fixture: North 10, 20, 20 and South -5.
 */
using System.Data;
using System.Text;
using System.Text.Json;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using SelmeTix.Data;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database;
using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;
using SelmeTix.Engine;
using SelmeTix.Engine.Engines;
using SelmeTix.Formula;
using SelmeTix.LicenseCore;
using Xunit;

namespace SelmeTix.Engine.Tests;

/// <summary>
/// Sources, queries and attributes live in an AppDbContext on an open in-memory SQLite connection,
/// as the sites keep them; everything is read through QueryEngine, without a licence file.
/// </summary>
public class QueryEngineTests : IDisposable
{
    /// <summary>
    /// An in-memory SQLite database exists only while this connection stays open, so it is opened
    /// once and closed only in Dispose.
    /// </summary>
    readonly SqliteConnection _connection = new("DataSource=:memory:");
    readonly AppDbContext _context;
    /// <summary>
    /// Holds the loaded tables. The cache test checks HasTable on this same instance to see whether
    /// QueryEngine dropped them.
    /// </summary>
    readonly AiDb _db = new();

    public QueryEngineTests()
    {
        // The connection must be open before EnsureCreated, or the schema would be created in a
        // database that disappears when EF closes the connection again.
        _connection.Open();
        _context = new AppDbContext(new DbContextOptionsBuilder<AppDbContext>().UseSqlite(_connection).Options);
        _context.Database.EnsureCreated();
    }

    public void Dispose()
    {
        _context.Dispose();
        _connection.Dispose();
    }

    /// <summary>
    /// Each call builds a new engine with a new QueryEngineCache, but all engines share _context
    /// and _db. A test that must see cached results keeps one engine.
    /// </summary>
    QueryEngine Engine() => new(_context, _db, new QueryEngineCache(), new FormulaService(),
        new LicenseManager(new ExtraLicenseConfiguration()));

    /// <summary>
    /// Connector, source and query all get the same name, and attributes are named
    /// "&lt;name&gt;.&lt;column&gt;". The connector hook runs before the query is built and the
    /// query hook before SaveChanges, so the Ids used later by MeasureId and FormulaAttrId exist
    /// after this returns.
    /// </summary>
    SourceQuery Query(string name, SourceDriver driver, Action<SourceQuery> set = null, Action<SourceConnector> conn = null,
        params SourceQueryAttr[] attrs)
    {
        var connector = new SourceConnector { Name = name, Driver = driver };
        conn?.Invoke(connector);
        var query = new SourceQuery { Name = name, Source = new Source { Name = name, Connector = connector }, Attrs = attrs.ToList() };
        set?.Invoke(query);
        _context.SourceQueries.Add(query);
        _context.SaveChanges();
        return query;
    }

    /// <summary>
    /// The title is the text after the last dot, so "Sales.Amount" gets the title "Amount".
    /// </summary>
    static SourceQueryAttr Attr(string name, AiDbColumnType type, AiDbType dbType = AiDbType.Unknown) =>
        new() { Name = name, Title = name.Split('.').Last(), AttrType = type, DataType = dbType };

    /// <summary>
    /// Serialises each row as a JSON array of strings. The memory source treats the first row as
    /// the header.
    /// </summary>
    static string Json(params string[][] rows) => JsonSerializer.Serialize(rows);

    /// <summary>
    /// The query is named Sales, so its header columns Date, Region and Amount are read as
    /// Sales.Date, Sales.Region and Sales.Amount. The Calendar attribute also makes the engine add
    /// Calendar.* columns.
    /// </summary>
    SourceQuery Sales(params string[][] rows) => Query("Sales", SourceDriver.Memory,
        q => q.Data = Json(new[] { new[] { "Date", "Region", "Amount" } }.Concat(rows).ToArray()), null,
        Attr("Sales.Date", AiDbColumnType.Calendar, AiDbType.Date),
        Attr("Sales.Region", AiDbColumnType.Measure, AiDbType.String),
        Attr("Sales.Amount", AiDbColumnType.Data, AiDbType.Double));

    /// <summary>
    /// Grouped by region these give North 10, 20, 20 (sum 50, count 3, two distinct values, average
    /// 50/3, min 10, max 20) and South -5 on its own.
    /// </summary>
    static readonly string[][] Rows =
    {
        new[] { "2023-01-05", "North", "10" }, new[] { "2023-02-05", "North", "20" },
        new[] { "2023-03-05", "North", "20" }, new[] { "2022-12-05", "South", "-5" },
    };

    /// <summary>
    /// Only columns whose name ends in "Amount" are typed Double; all others are String.
    /// </summary>
    static AiDbColumnCollection Columns(params (string name, AiDbColumnAggrFunction aggr)[] cols)
    {
        var columns = new AiDbColumnCollection();
        columns.AddRange(cols.Select(c => new AiDbColumn { Name = c.name, Title = c.name, DbType = c.name.EndsWith("Amount") ? AiDbType.Double : AiDbType.String, AggrFunction = c.aggr }));
        return columns;
    }

    [Fact]
    public void MemorySource_GivesRowsByQueryColumn_HonoursMaxRow_AndCapsAt1000WithoutLicence()
    {
        var sales = Sales(Rows);
        // 1005 data rows after the "N" header, five more than the unlicensed limit checked below.
        var many = Query("Many", SourceDriver.Memory, q => q.Data = Json(new[] { new[] { "N" } }
            .Concat(Enumerable.Range(0, 1005).Select(i => new[] { i.ToString() })).ToArray()));
        var engine = Engine();

        var ds = engine.DataSet(sales.Id);
        Assert.Equal(4, ds.Count);
        Assert.Equal("North", ds.First()["Sales.Region"]);
        Assert.Equal(2, engine.DataSet(sales.Id, new AiDbTableOptions { MaxRow = 2 }).Count);
        // No MaxRow is given, yet only 1000 of the 1005 rows arrive because the engine runs with
        // an empty licence configuration.
        Assert.Equal(1000, engine.DataSet(many.Id).Count);
        // An id with no saved query gives an empty dataset rather than an exception.
        Assert.Equal(0, engine.DataSet(Guid.NewGuid()).Count);
    }

    [Fact]
    public void CsvSource_ReadsDataDirectoryFileInCodePage_ConvertingByAttributes()
    {
        Directory.CreateDirectory(FileQueryHelper.DataDirectory());
        // "Север" and "Юг" in code page 1251, written byte by byte.
        File.WriteAllBytes(Path.Combine(FileQueryHelper.DataDirectory(), "engine-test.csv"), Encoding.Latin1.GetBytes(
            "Day;Qty;Price;Name\n05.03.2023;7;1.5;\u00D1\u00E5\u00E2\u00E5\u00F0\n06.03.2023;x;2.5;\u00DE\u00E3\n07.03.2023;3\n"));
        // A zero-byte file, to check that a CSV with not even a header row loads as an empty
        // dataset.
        File.WriteAllText(Path.Combine(FileQueryHelper.DataDirectory(), "engine-empty.csv"), "");
        var dayAttr = Attr("Csv.Day", AiDbColumnType.Calendar, AiDbType.Date);
        dayAttr.TransformationRule = "dd.MM.yyyy";
        var q = Query("Csv", SourceDriver.CSV, q => q.FileName = "engine-test.csv",
            c => { c.Path = "$DataDirectory$"; c.Separator = ";"; c.CodePage = "1251"; },
            dayAttr, Attr("Csv.Qty", AiDbColumnType.Data, AiDbType.Integer), Attr("Csv.Price", AiDbColumnType.Data, AiDbType.Double),
            Attr("Csv.Name", AiDbColumnType.Measure, AiDbType.String));

        var empty = Query("CsvEmpty", SourceDriver.CSV, q => q.FileName = "engine-empty.csv", c => { c.Path = "$DataDirectory$"; c.Separator = ";"; });

        var rows = Engine().DataSet(q.Id).ToList();

        Assert.Equal(3, rows.Count);
        // The third line has only Day and Qty, so the missing Name comes back as DBNull while Qty
        // still converts to 3.
        Assert.Equal((3, DBNull.Value), (rows[2].AsInt("Csv.Qty"), rows[2]["Csv.Name"]));
        Assert.Empty(Engine().DataSet(empty.Id));
        Assert.Equal(new DateTime(2023, 3, 5), Convert.ToDateTime(rows[0]["Csv.Day"]));
        Assert.Equal(7, rows[0].AsInt("Csv.Qty"));
        // "x" cannot be converted to the Integer attribute type and becomes DBNull instead of
        // failing the whole load.
        Assert.Equal(DBNull.Value, rows[1]["Csv.Qty"]);
        Assert.Equal(2.5, rows[1].AsDouble("Csv.Price"));
        Assert.Equal(new[] { "Север", "Юг" }, rows.Take(2).Select(r => r["Csv.Name"]));
        // The Calendar attribute adds Calendar.Year, taken from the date parsed with the
        // dd.MM.yyyy rule.
        Assert.Equal(2023, rows[0]["Calendar.Year"]);
    }

    [Fact]
    public void ExcelSource_ReadsFirstSheetWithHeaderRow()
    {
        Directory.CreateDirectory(FileQueryHelper.DataDirectory());
        using (var wb = new XLWorkbook())
        {
            var ws = wb.AddWorksheet("Data");
            ws.Cell(1, 1).Value = "Region"; ws.Cell(1, 2).Value = "Amount";
            ws.Cell(2, 1).Value = "North"; ws.Cell(2, 2).Value = 12;
            ws.Cell(3, 1).Value = "South"; ws.Cell(3, 2).Value = 3;
            wb.SaveAs(Path.Combine(FileQueryHelper.DataDirectory(), "engine-test.xlsx"));
        }
        using (var wb = new XLWorkbook())
        {
            wb.AddWorksheet("Empty");
            wb.SaveAs(Path.Combine(FileQueryHelper.DataDirectory(), "engine-empty.xlsx"));
        }
        using (var wb = new XLWorkbook())
        {
            // The table starts in column B and has a blank header between its columns.
            var ws = wb.AddWorksheet("Offset");
            ws.Cell(1, 2).Value = "Region"; ws.Cell(1, 4).Value = "Amount";
            // Column C holds data under a blank header; the assertion below shows it is not read
            // as a column, while B and D still are.
            ws.Cell(2, 2).Value = "North"; ws.Cell(2, 3).Value = "note"; ws.Cell(2, 4).Value = 12;
            wb.SaveAs(Path.Combine(FileQueryHelper.DataDirectory(), "engine-offset.xlsx"));
        }
        // The workbook has one sheet with no cells, which must load as an empty dataset.
        var empty = Query("XlEmpty", SourceDriver.Excel, q => q.FileName = "engine-empty.xlsx", c => c.Path = "$DataDirectory$");
        var offset = Query("XlOffset", SourceDriver.Excel, q => q.FileName = "engine-offset.xlsx", c => c.Path = "$DataDirectory$",
            Attr("XlOffset.Region", AiDbColumnType.Measure), Attr("XlOffset.Amount", AiDbColumnType.Data, AiDbType.Double));
        var q = Query("Xl", SourceDriver.Excel, q => q.FileName = "engine-test.xlsx", c => c.Path = "$DataDirectory$",
            Attr("Xl.Region", AiDbColumnType.Measure), Attr("Xl.Amount", AiDbColumnType.Data, AiDbType.Double));

        var ds = Engine().DataSet(q.Id);

        Assert.Equal(new[] { "North", "South" }, ds.Select(r => r["Xl.Region"]));
        Assert.Equal(15, ds.Sum(r => r.AsDouble("Xl.Amount")));
        Assert.Empty(Engine().DataSet(empty.Id));
        // 12 is written as a number and read back as 12.0 through AsDouble.
        var row = Assert.Single(Engine().DataSet(offset.Id));
        Assert.Equal(("North", 12.0), (row["XlOffset.Region"], row.AsDouble("XlOffset.Amount")));
    }

    [PostgresFact]
    public void PostgreSqlSource_ReadsTableWithPasswordInConnectionString_AndDescribesDbColumns()
    {
        // PostgresFact skips the test when this variable is empty, so Replace below never runs on
        // null.
        var cs = Environment.GetEnvironmentVariable("SELMETIX_TEST_PG");
        var password = Environment.GetEnvironmentVariable("SELMETIX_TEST_PG_PASSWORD") ?? "";
        // Only this setup connection has the placeholder filled in. The engine gets the text with
        // "{password}" still in it plus the Password field, so the test proves the engine inserts
        // the password itself.
        using (var conn = new NpgsqlConnection(cs.Replace("{password}", password)))
        {
            conn.Open();
            using var cmd = new NpgsqlCommand("drop table if exists engine_test; create table engine_test(day date, region text, amount numeric, qty int);" +
                "insert into engine_test values ('2023-03-01', 'North', 12.5, 2), ('2023-04-01', 'South', 3, 1);", conn);
            cmd.ExecuteNonQuery();
        }
        // Columns are named after the lower-case SQL names, so they appear as Pg.region, Pg.amount
        // and Pg.qty. The ORDER BY fixes the row order North then South.
        var q = Query("Pg", SourceDriver.PostgreSQL, q => q.Text = "select region, amount, qty from engine_test order by region",
            c => { c.ConnectionString = cs; c.Password = password; });
        var days = Query("PgDays", SourceDriver.PostgreSQL, q => q.Text = "select day from engine_test",
            c => { c.ConnectionString = cs; c.Password = password; });
        var engine = Engine();
        // OnlyDbColumns builds the scheme from the columns the database returns, since these
        // queries have no attributes.
        var options = new AiDbTableOptions { SchemeMode = AiDbTableSchemeMode.OnlyDbColumns };

        var ds = engine.DataSet(q.Id, options);

        Assert.Equal(new[] { "North", "South" }, ds.Select(r => r["Pg.region"]));
        // Values of a numeric column arrive as decimal even though the scheme reports Double,
        // hence the cast: 12.5 + 3 = 15.5.
        Assert.Equal(15.5m, ds.Sum(r => (decimal)r["Pg.amount"]));
        Assert.Equal(new[] { AiDbType.String, AiDbType.Double, AiDbType.Integer }, ds.Scheme.Select(c => c.DbType));
        // A date column is described as a Calendar column, not a Measure.
        Assert.Equal(AiDbColumnType.Calendar, engine.DataSet(days.Id, options).Scheme.Single().ColumnType);

        // A key and value table: qty 1 maps to "one" and qty 2 to "two".
        var names = Query("QtyNames", SourceDriver.Memory, q => q.Data = Json(new[] { "Id", "Name" }, new[] { "1", "one" }, new[] { "2", "two" }), null,
            Attr("QtyNames.Id", AiDbColumnType.Key), Attr("QtyNames.Name", AiDbColumnType.Value));
        var qty = Attr("Pg.qty", AiDbColumnType.Measure);
        qty.MeasureId = names.Id;
        q.Attrs.Add(qty);
        _context.SaveChanges();
        // The rows keep the North then South order, whose qty values are 2 and 1, so the measure
        // turns them into "two", "one". A new engine is used so the earlier loaded scheme is not
        // reused.
        Assert.Equal(new[] { "two", "one" }, Engine().DataSet(q.Id).Select(r => r["Pg.qty"]));
    }

    [Fact]
    public void SchemeModes_QueryAttributesOrEveryLoadedColumn()
    {
        var q = Sales(Rows);
        var engine = Engine();

        // The default mode: the three attributes in their saved order, then the three Calendar.*
        // columns added for the Calendar attribute.
        var byQuery = engine.DataSet(q.Id).Scheme;
        var byDb = engine.DataSet(q.Id, new AiDbTableOptions { SchemeMode = AiDbTableSchemeMode.OnlyDbColumns }).Scheme;

        Assert.Equal(new[] { "Sales.Date", "Sales.Region", "Sales.Amount", "Calendar.Year", "Calendar.MonthNo", "Calendar.Month" },
            byQuery.Select(c => c.Name));
        Assert.Equal(AiDbType.Double, byQuery[2].DbType);
        Assert.Equal(new[] { "Date", "Region", "Amount" }, byDb.Select(c => c.Title));
        // Without attributes every loaded column is typed as a Measure, while its data type still
        // follows the memory source's values.
        Assert.All(byDb, c => Assert.Equal(AiDbColumnType.Measure, c.ColumnType));
        Assert.Equal(new[] { AiDbType.Date, AiDbType.String, AiDbType.Double }, byDb.Select(c => c.DbType));
    }

    [Theory]
    [InlineData(2, 2, true, AiDbTableSchemeMode.ColumnsFromQuery, null, false)]
    [InlineData(0, 0, true, AiDbTableSchemeMode.ColumnsFromQuery, null, false)]
    [InlineData(2, 1, true, AiDbTableSchemeMode.ColumnsFromQuery, null, true)]
    [InlineData(2, 0, true, AiDbTableSchemeMode.ColumnsFromQuery, null, true)]
    [InlineData(2, 2, false, AiDbTableSchemeMode.ColumnsFromQuery, null, true)]
    [InlineData(2, 2, true, AiDbTableSchemeMode.OnlyDbColumns, null, true)]
    [InlineData(2, 2, true, AiDbTableSchemeMode.ColumnsFromQuery, 0, true)]
    public void LoadedTable_IsReusedOnlyForSameMaxRowAndSchemeWithinLifetime(int loadedMaxRow, int maxRow, bool fromCache, AiDbTableSchemeMode mode, int? lifetime, bool reloaded)
    {
        // Lifetime null means the first load does not expire; 0 makes it stale at once.
        var q = Sales(Rows);
        q.CacheLifetime = lifetime;
        var engine = Engine();
        engine.DataSet(q.Id, new AiDbTableOptions { MaxRow = loadedMaxRow });
        // Changing the in-memory entity alone changes what a reload would read, so "West" shows a
        // reload and "North" a reused table. Only the row with equal MaxRow (2 and 2, or 0 and 0),
        // FromCache true, the same scheme mode and no zero lifetime is reused.
        q.Data = Json(new[] { "Date", "Region", "Amount" }, new[] { "2024-01-01", "West", "1" });

        var ds = engine.DataSet(q.Id, new AiDbTableOptions { MaxRow = maxRow, FromCache = fromCache, SchemeMode = mode });

        Assert.Equal(reloaded ? "West" : "North", ds.First()["Sales.Region"]);
    }

    [Fact]
    public void Formulas_CalendarPrevYearDateYearCustomAndMeasure()
    {
        // Region values "1" and "2" in Sales are mapped through this table to North and South.
        var regions = Query("Regions", SourceDriver.Memory, q => q.Data = Json(new[] { "Id", "Name" }, new[] { "1", "North" }, new[] { "2", "South" }), null,
            Attr("Regions.Id", AiDbColumnType.Key), Attr("Regions.Name", AiDbColumnType.Value));
        var q = Sales(new[] { "2022-03-01", "1", "500" }, new[] { "2023-03-01", "2", "700" });
        q.Attrs[1].MeasureId = regions.Id;
        // Uses source.Id, which exists because Sales() already saved the attributes.
        SourceQueryAttr Formula(string name, AiDbFormula type, SourceQueryAttr source, string text = null)
        {
            var a = Attr(name, AiDbColumnType.Formula, AiDbType.Double);
            (a.FormulaType, a.FormulaAttrId, a.FormulaText, a.IsCalculated) = (type, source.Id, text, true);
            return a;
        }
        // PrevYear copies each row one year forward with Amount 0: 2022 500 gives a 2023 row with
        // PrevYear 500, and 2023 700 gives a 2024 row with PrevYear 700, so 2 rows become 4.
        q.Attrs.Add(Formula("Sales.PrevYear", AiDbFormula.Value_PrevYear, q.Attrs[2]));
        q.Attrs.Add(Formula("Sales.Year", AiDbFormula.Date_Year, q.Attrs[0]));
        q.Attrs.Add(Formula("Sales.Double", AiDbFormula.Custom, q.Attrs[2], "=[Sales.Amount] * 2"));
        q.Attrs.Add(Formula("Sales.Tax", AiDbFormula.Custom, q.Attrs[2], "=[Sales.Amount] * 1.2"));
        // The same formula without brackets around the column name, to show both spellings compute
        // the same value.
        q.Attrs.Add(Formula("Sales.TaxText", AiDbFormula.Custom, q.Attrs[2], "=Sales.Amount * 1.2"));
        // Declared as String, yet AsDouble still reads 600 and 840 below.
        q.Attrs.Last().DataType = AiDbType.String;
        _context.SaveChanges();

        // Both 2023 rows share a date, so PrevYear breaks the tie: the original 700 row (PrevYear
        // 0) comes before the shifted 500 row.
        var rows = Engine().DataSet(q.Id).OrderBy(r => Convert.ToDateTime(r["Sales.Date"])).ThenBy(r => r.AsDouble("Sales.PrevYear")).ToList();

        Assert.Equal(4, rows.Count);
        Assert.Equal(new[] { "2022-03-01", "2023-03-01", "2023-03-01", "2024-03-01" },
            rows.Select(r => Convert.ToDateTime(r["Sales.Date"]).ToString("yyyy-MM-dd")));
        Assert.Equal(new[] { 500.0, 700, 0, 0 }, rows.Select(r => r.AsDouble("Sales.Amount")));
        Assert.Equal(new[] { 0.0, 0, 500, 700 }, rows.Select(r => r.AsDouble("Sales.PrevYear")));
        Assert.Equal(new[] { "North", "South", "North", "South" }, rows.Select(r => r["Sales.Region"]));
        Assert.Equal(new object[] { 2022, 2023, 2023, 2024 }, rows.Select(r => r["Sales.Year"]));
        Assert.Equal(new object[] { 2022, 2023, 2023, 2024 }, rows.Select(r => r["Calendar.Year"]));
        Assert.Equal(new[] { 1000.0, 1400, 0, 0 }, rows.Select(r => r.AsDouble("Sales.Double")));
        // 500 * 1.2 = 600 and 700 * 1.2 = 840. Rounding to 6 places absorbs floating-point error,
        // and shifted rows give 0 because their Amount is 0.
        Assert.Equal(new[] { 600.0, 840, 0, 0 }, rows.Select(r => Math.Round(r.AsDouble("Sales.Tax"), 6)));
        Assert.Equal(new[] { 600.0, 840, 0, 0 }, rows.Select(r => Math.Round(r.AsDouble("Sales.TaxText"), 6)));

        // A row without a date leaves its year empty instead of failing the load.
        var undated = Query("Undated", SourceDriver.Memory, q => q.Data = Json(new[] { "Date", "Amount" }, new[] { "", "5" }, new[] { "2023-03-01", "7" }), null,
            Attr("Undated.Date", AiDbColumnType.Calendar, AiDbType.Date), Attr("Undated.Amount", AiDbColumnType.Data, AiDbType.Double));
        undated.Attrs.Add(Formula("Undated.Year", AiDbFormula.Date_Year, undated.Attrs[0]));
        _context.SaveChanges();
        // The first row's empty date yields DBNull for its year; the second gives 2023.
        Assert.Equal(new object[] { DBNull.Value, 2023 }, Engine().DataSet(undated.Id).Select(r => r["Undated.Year"]));
    }

    [Theory]
    [InlineData(AiDbColumnAggrFunction.Sum, 50.0, -5.0)]
    [InlineData(AiDbColumnAggrFunction.Count, 3.0, 1.0)]
    [InlineData(AiDbColumnAggrFunction.Uniques, 2.0, 1.0)]
    [InlineData(AiDbColumnAggrFunction.Avg, 50.0 / 3, -5.0)]
    [InlineData(AiDbColumnAggrFunction.Min, 10.0, -5.0)]
    [InlineData(AiDbColumnAggrFunction.Max, 20.0, -5.0)]
    public void GroupBy_AggregatesEachOtherColumnPerGroup(AiDbColumnAggrFunction aggr, double north, double south)
    {
        var q = Sales(Rows);
        var columns = Columns(("Sales.Region", AiDbColumnAggrFunction.None), ("Sales.Amount", aggr));

        // Region has no aggregate, so it is the group key; Amount is aggregated per region with
        // the function under test.
        var grouped = Engine().DataSet(q, columns).GroupBy(columns).ToDictionary(r => r.AsString("Sales.Region"), r => r.AsDouble("Sales.Amount"));

        Assert.Equal(2, grouped.Count);
        Assert.Equal(north, grouped["North"], 6);
        Assert.Equal(south, grouped["South"], 6);
    }

    [Theory]
    [InlineData(AiDbColumnSort.Asc, "-5,10,20,20")]
    [InlineData(AiDbColumnSort.Desc, "20,20,10,-5")]
    public void OrderBy_SortsNumbersAsNumbers_FirstGivenColumnFirst(AiDbColumnSort sort, string amounts)
    {
        var q = Sales(Rows);
        // Region has no sort and is skipped, so Date descending decides between the two 20 rows:
        // 2023-03-05 before 2023-02-05.
        var sorting = new Dictionary<string, AiDbColumnSort> { ["Sales.Amount"] = sort, ["Sales.Region"] = AiDbColumnSort.None, ["Sales.Date"] = AiDbColumnSort.Desc };

        var rows = Engine().DataSet(q, Columns(("Sales.Amount", 0))).OrderBy(sorting).ToList();

        Assert.Equal(amounts, string.Join(",", rows.Select(r => r["Sales.Amount"])));
        var twenties = rows.Where(r => r.AsString("Sales.Amount") == "20").Select(r => r.AsString("Sales.Date"));
        Assert.Equal(new[] { "2023-03-05", "2023-02-05" }, twenties);
    }

    [Theory]
    [InlineData(QueryFilter.ConditionType.Equal, "Sales.Region", "North", 3)]
    [InlineData(QueryFilter.ConditionType.Equal, "Sales.Region", "north", 0)]
    [InlineData(QueryFilter.ConditionType.Contains, "Sales.Region", "OUT", 1)]
    [InlineData(QueryFilter.ConditionType.StartWith, "Sales.Region", "no", 3)]
    [InlineData(QueryFilter.ConditionType.GreaterThanOrEqual, "Sales.Date", "2023-02-05", 2)]
    [InlineData(QueryFilter.ConditionType.LessThan, "Sales.Date", "2023-01-01", 1)]
    [InlineData(QueryFilter.ConditionType.Equal, "Sales.Missing", "x", 4)]
    public void QueryFilter_KeepsMatchingRows(QueryFilter.ConditionType type, string key, string value, int count)
    {
        var q = Sales(Rows);
        var filter = new QueryFilter(q);
        filter.Conditions.Add(new QueryFilter.Condition { ConditionType = type, Key = key, Values = { value } });

        // Equal is case sensitive ("north" matches nothing), while Contains and StartWith are not
        // ("OUT" matches South, "no" the three North rows). Dates compare as dates: two rows on or
        // after 2023-02-05, one before 2023. A key that names no column filters nothing, leaving
        // all 4.
        Assert.Equal(count, Engine().DataSet(q, Columns(("Sales.Region", 0)), filter).Count);
    }

    [Fact]
    public void Cache_SameQueryAndFilterComeFromCache_ClearCacheEmptiesItAndTables()
    {
        var q = Sales(Rows);
        var engine = Engine();
        var columns = Columns(("Sales.Region", 0));
        // Builds a fresh but equal filter on each call, so a cache hit depends on the filter's
        // content, not on object identity.
        QueryFilter North() => new(q) { Conditions = { new() { Key = "Sales.Region", Values = { "North" } } } };
        QueryFilter Since(QueryFilter.ConditionType type) => new(q) { Conditions = { new() { ConditionType = type, Key = "Sales.Date", Values = { "2023-03-05" } } } };
        Assert.Equal(1, engine.DataSet(q, columns, Since(QueryFilter.ConditionType.GreaterThanOrEqual)).Count);
        Assert.Equal(3, engine.DataSet(q, columns, Since(QueryFilter.ConditionType.LessThan)).Count);
        Assert.Equal(3, engine.DataSet(q, columns, North()).Count);
        // The data now has a single North row. Any result that still counts 3 must come from the
        // cache.
        q.Data = Json(new[] { "Date", "Region", "Amount" }, new[] { "2024-01-01", "North", "1" });

        // The same query and an equal filter give the cached 3 rows, and the loaded Sales table is
        // still held in the shared AiDb.
        Assert.Equal(3, engine.DataSet(q, columns, North()).Count);
        Assert.True(_db.HasTable("Sales"));
        // An empty column set gives an empty dataset even though the table is loaded.
        Assert.Empty(engine.DataSet(q, new AiDbColumnCollection()));

        engine.ClearCache();

        Assert.False(_db.HasTable("Sales"));
        // After ClearCache both the cached result and the table are gone, so the changed data is
        // read and 1 North row remains.
        Assert.Equal(1, engine.DataSet(q, columns, North()).Count);
    }
}

/// <summary>
/// Runs only where SELMETIX_TEST_PG holds a PostgreSQL connection string (with "{password}",
/// the password in SELMETIX_TEST_PG_PASSWORD).
/// </summary>
public sealed class PostgresFactAttribute : FactAttribute
{
    /// <summary>
    /// Sets Skip in the constructor, so xUnit reports the test as skipped instead of failing when
    /// no PostgreSQL server is configured.
    /// </summary>
    public PostgresFactAttribute()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SELMETIX_TEST_PG")))
            Skip = "SELMETIX_TEST_PG is not set: no PostgreSQL server to read from";
    }
}
