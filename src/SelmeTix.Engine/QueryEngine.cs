/*
 * Loads the data of source queries into a shared in-memory database and hands it out as data sets.
 * The constructor reads every non-deleted query with its source, connector and attributes once.
 * DataSet(Guid) returns a table the database already holds, or loads it through a provider engine
 * chosen by the connector's driver. It then prefixes the column names with the query name, builds
 * the column scheme, fills measure and formula columns and stores the table. The filtered overload
 * adds a second cache, keyed by query and filter, on top of that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using SelmeTix.Data;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database;
using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;
using SelmeTix.Engine.Engines;
using SelmeTix.Formula;
using SelmeTix.LicenseCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace SelmeTix.Engine
{
    public class QueryEngine : IQueryEngine
    {
        private readonly AppDbContext _context;
        /// <summary>
        /// Filled once in the constructor, so queries added or deleted later are not seen by this
        /// instance; every lookup by id or name searches this list.
        /// </summary>
        private readonly List<SourceQuery> queries;
        private readonly IAiDb _database;
        private readonly IQueryEngineCache _cache;
        private readonly IFormulaService _formulaService;

        private readonly LicenseManager _licenseManager;


        public QueryEngine(AppDbContext context, IAiDb AiDb, IQueryEngineCache queryEngineCache, IFormulaService formulaService, LicenseManager licenseManager)
        {
            _context = context;
            // The includes are required: loading reads query.Source.Connector.Driver,
            // TableLifeTime reads query.Source.CacheLifetime, and the scheme and formula steps
            // read Attrs.
            queries = _context.SourceQueries
                 .Include(r => r.Source)
                 .ThenInclude(r => r.Connector)
                 .Include(r => r.Attrs)
                 .Where(r => !r.IsDeleted)
                 .ToList();
            _database = AiDb;
            _cache = queryEngineCache;
            _formulaService = formulaService;
            _licenseManager = licenseManager;
        }

        /// <summary>
        /// An unknown id gives an empty data set bound to the database. A table already held is
        /// returned when options allow the cache; otherwise the table is loaded, renamed,
        /// described, filled and stored before it is returned.
        /// </summary>
        public IAiDbDataSet DataSet(Guid id, AiDbTableOptions options = null)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Guid stopwatchGuid = Guid.NewGuid();
            _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} : Start - {stopwatch.ElapsedMilliseconds}ms");

            // if options not deifned we have to define it, without it we have all data
            options ??= new AiDbTableOptions();

            // search query
            var query = queries.FirstOrDefault(r => r.Id == id);
            if (query is null)
            {
                //logger
                _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} : Empty - {stopwatch.ElapsedMilliseconds}ms");
                return new AiDbDataSet(_database);
            }
            var queryName = query.Name;
            _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): Start2 - {stopwatch.ElapsedMilliseconds}ms");
            // This check runs outside the lock, so two callers can both miss and then load the
            // same table one after the other. HasTable gets the lifetime and the options to decide
            // whether the held table still counts.
            if (options.FromCache && _database.HasTable(queryName, TableLifeTime(query), options))
            {
                //logger
                _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): In cache after semaphore - {stopwatch.ElapsedMilliseconds}ms");
                return new AiDbDataSet(_database.Tables[queryName]);
            }
            // The lock is held while loading, filling and storing. FillMeasures calls DataSet
            // again on the same thread, which is allowed because a C# lock is re-entrant.
            lock (_database)
            {
                // load datatable from db
                DataTable table = LoadDataSet(id, options);
                // LoadDataSet finds the query again by id and returns whatever the provider engine
                // gives, which may be null.
                if (table is null)
                {
                    // table not exixts
                    //logger
                    _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): Table empty - {stopwatch.ElapsedMilliseconds}ms");
                    return new AiDbDataSet(_database);
                }
                // add table info to columns
                foreach (DataColumn dataColumn in table.Columns)
                {
                    // The caption keeps the bare column name before the name is prefixed, and the
                    // OnlyDbColumns and Recalculated schemes use it as the column title.
                    dataColumn.Caption = dataColumn.ColumnName;
                }
                foreach (DataColumn dataColumn in table.Columns)
                {
                    // For a query named Sales, a column Amount becomes Sales.Amount, which keeps
                    // columns of different queries apart once tables are combined.
                    dataColumn.ColumnName = queryName + "." + dataColumn.ColumnName;
                }
                //logger
                _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): loading... - {stopwatch.ElapsedMilliseconds}ms");
                // create table
                var loadedTable = _database.LoadTable(queryName, table, DataSetScheme(query, table.Columns, options), options);
                //logger
                _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): loaded - {stopwatch.ElapsedMilliseconds}ms");
                // we need to fill measures and calculated attrs
                if (options.SchemeMode != AiDbTableSchemeMode.OnlyDbColumns)
                {
                    //logger
                    _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): FillMeasures start - {stopwatch.ElapsedMilliseconds}ms");
                    // Runs only when the scheme is not OnlyDbColumns, since that mode has no
                    // measure or formula columns to fill.
                    FillMeasures(loadedTable);
                    //logger
                    _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): FillFormulas start - {stopwatch.ElapsedMilliseconds}ms");
                    FillFormulas(loadedTable, query);
                    //logger
                    _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): Filled - {stopwatch.ElapsedMilliseconds}ms");
                }
                // The table is stored only after filling, so a later cache hit returns the filled
                // columns.
                _database.SetTable(queryName, loadedTable);

                // and return results
                //logger
                _database.logger.LogTrace($"{stopwatchGuid} DataSet:: {id} ({queryName}): Finish - {stopwatch.ElapsedMilliseconds}ms");
                return new AiDbDataSet(loadedTable);
            }
        }

        /// <summary>
        /// For each Measure column with a MeasureId, the referenced query is loaded through DataSet
        /// with default options and passed to FillMeasure. This may load further tables
        /// recursively.
        /// </summary>
        private void FillMeasures(IAiDbDataSet dataset)
        {
            for (int i = 0; i < dataset.Scheme.Count; i++)
            {
                AiDbColumn column = dataset.Scheme[i];
                if (column.ColumnType == AiDbColumnType.Measure)
                {
                    if (column.MeasureId != null)
                    {
                        dataset.FillMeasure(column, DataSet(column.MeasureId ?? Guid.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Works in four timed steps: collect formula containers for Formula columns, calculate
        /// data set formulas, calculate calendar columns, then calculate each formula row by row
        /// and evaluate its text over the DataTable.
        /// </summary>
        private void FillFormulas(IAiDbDataSet dataset, SourceQuery query)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            string traceName = $"{Guid.NewGuid()} FillFormulas {query.Name}";

            _database.logger.LogTrace($"{traceName} start - {stopwatch.ElapsedMilliseconds}ms");

            // 1) global loop for all columns for find created
            List<AiDbFormulaContainer> formulas = new List<AiDbFormulaContainer>();
            foreach (AiDbColumn column in dataset.Scheme)
            {
                if (column.ColumnType == AiDbColumnType.Formula)
                {
                    // The scheme column is matched to the query attribute by name; on duplicate
                    // names the first non-deleted attribute wins.
                    SourceQueryAttr calculatedAttr = query.Attrs.Where(r => !r.IsDeleted).FirstOrDefault(r => r.Name == column.Name);
                    if (calculatedAttr is not null)
                    {
                        if (calculatedAttr.FormulaAttrId != null)
                        {
                            // The parameter attribute is looked up by id across all attributes in
                            // the context, with one database query for each formula column.
                            SourceQueryAttr formulaAttr = _context.SourceQueryAttrs.Where(r => r.Id == calculatedAttr.FormulaAttrId).FirstOrDefault();
                            if (formulaAttr is not null)
                            {
                                // The assignment also stores the container on the column, so the
                                // column and the list refer to the same instance.
                                formulas.Add(
                                   column.FormulaContainer = new AiDbFormulaContainer(
                                           calculatedAttr: column,                                           
                                           FormulaType: calculatedAttr.FormulaType,
                                           FormulaText: calculatedAttr.FormulaText,
                                           ParameterColumnName: formulaAttr.Name,
                                           parameterColumnType: this._ExtractColumnType(dataset, formulaAttr.Name)));
                            }
                        }
                    }
                }
            }

            _database.logger.LogTrace($"{traceName} step 1 - {stopwatch.ElapsedMilliseconds}ms");


            // Skipped when no formula column was resolved.
            if (formulas.Any())
            {
                AiDbDataSetHelper.CalculateDatasetFormulas(dataset, formulas);
            }

            _database.logger.LogTrace($"{traceName} step 2 - {stopwatch.ElapsedMilliseconds}ms");

            // Calculate calendar cols
            AiDbDataSetHelper.CalculateRowCalendar(dataset, false);

            _database.logger.LogTrace($"{traceName} step 3 - {stopwatch.ElapsedMilliseconds}ms");


            if (formulas.Any()) {
                // Order matters per formula: the row calculation runs first, and then the formula
                // service writes its result into the calculated column of the DataTable.
                foreach (AiDbFormulaContainer formula in formulas)
                {        
                    AiDbDataSetHelper.CalculateRowFormula(dataset, formula);
                    _formulaService.EvaluateDataTable(dataset.DataTable, formula.CalculatedColumn.GetColumn(), formula.FormulaText);
                }

            }

            _database.logger.LogTrace($"{traceName} step 4 - {stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// The parameter column's CLR type is used when the loaded table has that column; otherwise
        /// string is assumed.
        /// </summary>
        private Type _ExtractColumnType(IAiDbDataSet dataset, string columnName)
        {
            if (dataset.DataTable.Columns[columnName] != null)
            {
                return dataset.DataTable.Columns[columnName].DataType;
            }

            return Type.GetType("System.String");
        }

        /// <summary>
        /// A null or empty list gives an empty data set. Otherwise each id is loaded with default
        /// options and the results are unioned in list order.
        /// </summary>
        [Obsolete]
        public IAiDbDataSet DataSet(List<Guid> ids)
        {
            if (ids == null || ids.Count == 0)
            {
                return new AiDbDataSet(_database);
            }
            IAiDbDataSet result = DataSet(ids[0]);
            for (int i = 1; i < ids.Count; i++)
            {
                result = result.Union(DataSet(ids[i]));
            }
            return result;
        }

        /// <summary>
        /// The columns argument is only checked for being empty. On a cache miss the query is
        /// loaded and, when there are conditions, filtered by filter.IsTrue. The result is saved
        /// even when no filter applies.
        /// </summary>
        public IAiDbDataSet DataSet(SourceQuery query, AiDbColumnCollection columns, QueryFilter? filter = null, AiDbTableOptions? options = null)
        {
            if (columns == null || columns.Count == 0)
            {
                return new AiDbDataSet(_database);
            }

            IAiDbDataSet result = _cache.Get(query, filter);
            if (result is null)
            {
                result = DataSet(query.Id, options);
                if (filter != null && filter.Conditions.Count > 0)
                {
                    result = result.Where(r => filter.IsTrue(r));
                }
                _cache.Save(query, filter, result);
            }

            // Callers always receive a data set, never null.
            return result ?? new AiDbDataSet(_database);

        }

        /// <summary>
        /// Clears both layers: the tables held by the database and the filtered data sets.
        /// </summary>
        public void ClearCache()
        {
            _database.Tables.Clear();
            _cache.ClearCache();
        }

        /// <summary>
        /// The query's lifetime wins, then the source's, then 1440 minutes. With both null the
        /// TimeSpan becomes 24 hours, because minutes above 59 carry into hours.
        /// </summary>
        private TimeSpan TableLifeTime(SourceQuery query)
        {
            int hours = 0;
            int minutes = query.CacheLifetime ?? query.Source.CacheLifetime ?? 1440;
            return new TimeSpan(hours, minutes, 0);
        }

        /// <summary>
        /// Uses the first query with that name, or passes null when none matches, which yields
        /// null.
        /// </summary>
        private DataTable? LoadDataSet(string name, AiDbTableOptions? options = null)
        {
            return _LoadDataSet(queries.FirstOrDefault(r => r.Name == name), options);
        }

        private DataTable? LoadDataSet(Guid id, AiDbTableOptions? options = null)
        {
            return _LoadDataSet(queries.FirstOrDefault(r => r.Id == id), options);
        }

        /// <summary>
        /// OnlyDbColumns and Recalculated describe every loaded column. All other modes list the
        /// query's non-deleted attributes, including attributes with no matching loaded column.
        /// </summary>
        public AiDbDataSetScheme DataSetScheme(SourceQuery query, DataColumnCollection columns, AiDbTableOptions options)
        {
            // The scheme takes the query's name.
            AiDbDataSetScheme scheme = new AiDbDataSetScheme(query.Name);
            // cols definition
            switch (options.SchemeMode)
            {
                // Both modes describe the loaded columns. Name is the prefixed column name and
                // Title is the caption saved before prefixing.
                case AiDbTableSchemeMode.OnlyDbColumns:
                case AiDbTableSchemeMode.Recalculated:
                    foreach (DataColumn column in columns)
                    {
                        scheme.Add(new AiDbColumn()
                        {
                            QueryId = query.Id,
                            Name = column.ColumnName,
                            Title = column.Caption,
                            ColumnType = _TryDefineColumnType(columns, column),
                            DbType = _TryDefineColumnDbType(query, column),
                            MeasureId = null,
                            IsCalculated = false,
                        });
                    }
                    break;
                default:
                    // Here the attributes, not the loaded columns, decide which columns exist; an
                    // attribute with no QueryId gets Guid.Empty.
                    foreach (SourceQueryAttr attr in query.Attrs.Where(r => !r.IsDeleted))
                    {
                        scheme.Add(new AiDbColumn()
                        {
                            QueryId = attr.QueryId ?? Guid.Empty,
                            Name = attr.Name,
                            Title = attr.Title,
                            ColumnType = attr.AttrType,
                            DbType = _ColumnGetType(attr, columns),
                            MeasureId = attr.MeasureId,
                            IsCalculated = attr.IsCalculated,
                        });
                    }
                    break;
            }
            return scheme;
        }

        /// <summary>
        /// The declared type of a non-deleted attribute whose name equals the column name wins;
        /// otherwise the type comes from the column's CLR type.
        /// </summary>
        private AiDbType _TryDefineColumnDbType(SourceQuery query, DataColumn column)
        {
            SourceQueryAttr attr = query.Attrs.Where(r => !r.IsDeleted).FirstOrDefault(r => r.Name == column.ColumnName);
            if (attr is not null)
            {
                return attr.DataType;
            }
            return _ColumnGetType(column);
        }

        /// <summary>
        /// Calendar only when the table has exactly one column and it is DateTime. A two-column
        /// table with a DateTime column still gives Measure.
        /// </summary>
        private AiDbColumnType _TryDefineColumnType(DataColumnCollection columns, DataColumn column)
        {
            if (columns.Count == 1 && column.DataType == typeof(DateTime))
            {
                return AiDbColumnType.Calendar;
            }
            return AiDbColumnType.Measure;
        }

        private AiDbType _ColumnGetType(string name, DataColumnCollection columns)
        {
            if (columns.Contains(name))
            {
                return _ColumnGetType(columns[name]);
            }
            return AiDbType.Unknown;
        }

        /// <summary>
        /// The attribute's declared type is used unless it is Unknown. In that case the loaded
        /// column of the same name decides, and Unknown is returned when there is no such column.
        /// </summary>
        private AiDbType _ColumnGetType(SourceQueryAttr attr, DataColumnCollection columns)
        {
            if (attr.DataType != AiDbType.Unknown)
            {
                return attr.DataType;
            }
            return _ColumnGetType(attr.Name, columns);
        }

        /// <summary>
        /// Mapping goes by CLR type name. Types such as Int16, Single or Boolean fall through to
        /// Unknown.
        /// </summary>
        private AiDbType _ColumnGetType(DataColumn column)
        {
            switch (column.DataType.Name)
            {
                case "Int32":
                case "Int64":
                    return AiDbType.Integer;
                case "Double":
                case "Decimal":
                    return AiDbType.Double;
                case "DateTime":
                    return AiDbType.DateTime;
                case "String":
                    return AiDbType.String;
            }
            return AiDbType.Unknown;
        }

        private DataTable? _LoadDataSet(SourceQuery? query, AiDbTableOptions? options = null)
        {
            // A null query gives a null table, which DataSet turns into an empty data set.
            if (query is not null)
            {
                // On an expired license the row limit is lowered to at most 1000. A higher limit
                // already set, or none (0), is replaced, and a lower one is kept. The cap goes on a
                // copy, so the caller's options, stored with the table, still match its next request.
                if (_licenseManager.IsExpired())
                {
                    if (options is null)
                    {
                        options = new AiDbTableOptions();
                    }
                    options = new AiDbTableOptions { MaxRow = options.MaxRow == 0 ? 1000 : Math.Min(options.MaxRow, 1000), FromCache = options.FromCache, SchemeMode = options.SchemeMode };
                }
                // The provider engine is chosen from the connector's driver on every load; the
                // options do not affect the choice.
                IProviderQueryEngine engine = GetQueryEngine(query.Source.Connector.Driver, options);
                return engine.DataTable(query, options);
            }
            return null;
        }

        private IProviderQueryEngine GetQueryEngine(SourceDriver driver, AiDbTableOptions? options = null)
        {
            // Each call creates a new engine instance. Drivers not listed get an EmptyQueryEngine.
            return driver switch
            {
                SourceDriver.SQLServer => new SQLQueryEngine(),
                SourceDriver.PostgreSQL => new PostgreSQLQueryEngine(),
                SourceDriver.CSV => new CsvQueryEngine(),
                SourceDriver.Excel => new ExcelQueryEngine(),
                SourceDriver.Memory => new MemoryQueryEngine(),
                _ => new EmptyQueryEngine(),
            };
        }

        /// <summary>
        /// Checks only the query list read at construction.
        /// </summary>
        private bool HasQueryByName(string name)
        {
            return queries.Any(r => r.Name == name);
        }
    }
}
