using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Database.Helpers;
using SelmeTix.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// Rows of a DataTable with their scheme. Built from a database it is empty; built from another
    /// dataset (or table) it is a copy, so changing it leaves the source as it was.
    /// </summary>
    public class AiDbDataSet : IAiDbDataSet
    {
        public IAiDb Database { get; }
        public string Name { get; }
        public DataTable DataTable { get; }
        public AiDbDataSetScheme Scheme { get; }

        /// <summary>
        /// Key to value of a dimension dataset, built on the first FindValue.
        /// </summary>
        private Dictionary<string, object> _values;

        public AiDbDataSet(IAiDb database)
            : this(database, "", new DataTable(), new AiDbDataSetScheme(""))
        {
        }

        public AiDbDataSet(IAiDbDataSet dataset)
            : this(dataset.Database, dataset.Name, dataset.DataTable.Copy(),
                  new AiDbDataSetScheme(dataset.Scheme.Name, dataset.Scheme))
        {
        }

        protected AiDbDataSet(IAiDb database, string name, DataTable datatable, AiDbDataSetScheme scheme)
        {
            Database = database;
            Name = name;
            DataTable = datatable;
            Scheme = scheme;
        }

        public int Count => DataTable?.Rows.Count ?? 0;

        public bool IsNull()
        {
            return DataTable == null;
        }

        public bool IsNullOrEmpty()
        {
            return IsNull() || Count == 0;
        }

        public IEnumerator<DataRow> GetEnumerator()
        {
            return DataTable.Rows.Cast<DataRow>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IAiDbDataSet Where(Func<DataRow, bool> predicate)
        {
            var result = new AiDbDataSet(Database, Name, DataTable.Clone(), new AiDbDataSetScheme(Scheme.Name, Scheme));
            foreach (DataRow row in DataTable.Rows)
            {
                if (predicate(row))
                    result.DataTable.ImportRow(row);
            }
            return result;
        }

        /// <summary>
        /// Rows of both; columns the other dataset adds are appended, empty in this one's rows.
        /// </summary>
        public IAiDbDataSet Union(IAiDbDataSet dataset)
        {
            var result = new AiDbDataSet(this);
            if (dataset == null || dataset.IsNull())
                return result;
            result.DataTable.Merge(dataset.DataTable, false, MissingSchemaAction.Add);
            result.Scheme.AddRange(dataset.Scheme.Where(c => !result.Scheme.Any(r => r.Name == c.Name)));
            return result;
        }

        /// <summary>
        /// One row per distinct value of the columns whose AggrFunction is None; every other column
        /// of the collection is aggregated over the group by its AggrFunction, and a formula column
        /// of the scheme by its formula.
        /// </summary>
        public IAiDbDataSet GroupBy(AiDbColumnCollection columns)
        {
            var keys = columns.Where(c => c.AggrFunction == AiDbColumnAggrFunction.None).ToList();
            var scheme = new AiDbDataSetScheme(Scheme.Name, columns);
            var table = new DataTable(DataTable.TableName);
            foreach (var column in columns)
            {
                if (!table.Columns.Contains(column.Name))
                    table.Columns.Add(column.GetColumn(_GroupedType(column)));
            }
            var result = new AiDbDataSet(Database, Name, table, scheme);

            var groups = this.GroupBy(r => string.Join("\u0001", keys.Select(k => r.SafeGetValue(k.Name).ToSortable())));
            foreach (var group in groups)
            {
                var row = table.NewRow();
                foreach (var column in columns)
                {
                    if (!DataTable.Columns.Contains(column.Name))
                        continue;
                    var formula = Scheme.FirstOrDefault(r => r.Name == column.Name && r.FormulaContainer != null);
                    if (column.AggrFunction == AiDbColumnAggrFunction.None)
                        row[column.Name] = group.First()[column.Name];
                    else if (formula != null)
                        this.CalculateFormulaValue(group, row, formula);
                    else
                        row[column.Name] = _Aggregate(group, column);
                }
                table.Rows.Add(row);
            }
            return result;
        }

        private Type _GroupedType(AiDbColumn column)
        {
            bool integer = _DbType(column) == AiDbType.Integer;
            return column.AggrFunction switch
            {
                AiDbColumnAggrFunction.None => DataTable.Columns[column.Name]?.DataType ?? typeof(object),
                AiDbColumnAggrFunction.Count or AiDbColumnAggrFunction.Uniques => typeof(long),
                AiDbColumnAggrFunction.Avg => typeof(double),
                _ when _IsNumber(column) => integer ? typeof(long) : typeof(double),
                AiDbColumnAggrFunction.Sum => typeof(double),
                _ => DataTable.Columns[column.Name]?.DataType ?? typeof(object),
            };
        }

        /// <summary>
        /// Empty cells are left out; Sum and Avg read every other value as a number, Min and Max
        /// compare numbers when the column is numeric and sortable text otherwise.
        /// </summary>
        private object _Aggregate(IEnumerable<DataRow> group, AiDbColumn column)
        {
            var values = group.Select(r => r[column.Name]).Where(v => v != null && v != DBNull.Value).ToList();
            var numbers = values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture).getDouble(0));
            switch (column.AggrFunction)
            {
                case AiDbColumnAggrFunction.Count:
                    return (long)values.Count;
                case AiDbColumnAggrFunction.Uniques:
                    return (long)values.Distinct().Count();
                case AiDbColumnAggrFunction.Avg:
                    return values.Count == 0 ? DBNull.Value : numbers.Average();
                case AiDbColumnAggrFunction.Sum:
                    return numbers.Sum();
                case AiDbColumnAggrFunction.Min when _IsNumber(column):
                    return values.Count == 0 ? DBNull.Value : numbers.Min();
                case AiDbColumnAggrFunction.Max when _IsNumber(column):
                    return values.Count == 0 ? DBNull.Value : numbers.Max();
                case AiDbColumnAggrFunction.Min:
                    return values.OrderBy(v => v.ToSortable(), StringComparer.Ordinal).FirstOrDefault() ?? DBNull.Value;
                case AiDbColumnAggrFunction.Max:
                    return values.OrderBy(v => v.ToSortable(), StringComparer.Ordinal).LastOrDefault() ?? DBNull.Value;
            }
            return DBNull.Value;
        }

        /// <summary>
        /// The caller's DbType, or the scheme's when the caller gives none.
        /// </summary>
        private AiDbType _DbType(AiDbColumn column)
        {
            return column.DbType != AiDbType.Unknown ? column.DbType
                : Scheme.FirstOrDefault(r => r.Name == column.Name)?.DbType ?? AiDbType.Unknown;
        }

        private bool _IsNumber(AiDbColumn column)
        {
            return _DbType(column) is AiDbType.Integer or AiDbType.Double;
        }

        /// <summary>
        /// Columns with None, or missing from the table, are skipped. A number kept as text in a
        /// numeric column sorts as a number.
        /// </summary>
        public IOrderedEnumerable<DataRow> OrderBy(Dictionary<string, AiDbColumnSort> columns)
        {
            IOrderedEnumerable<DataRow> result = this.OrderBy(r => 0);
            foreach (var column in columns ?? new Dictionary<string, AiDbColumnSort>())
            {
                if (column.Value == AiDbColumnSort.None || !DataTable.Columns.Contains(column.Key))
                    continue;
                var scheme = Scheme.FirstOrDefault(r => r.Name == column.Key) ?? new AiDbColumn { Name = column.Key };
                Func<DataRow, string> key = r => _SortValue(r[column.Key], scheme);
                result = column.Value == AiDbColumnSort.Asc
                    ? result.ThenBy(key, StringComparer.Ordinal)
                    : result.ThenByDescending(key, StringComparer.Ordinal);
            }
            return result;
        }

        private string _SortValue(object value, AiDbColumn column)
        {
            if (value is string text && _IsNumber(column)
                && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                return number.ToSortable();
            return value.ToSortable();
        }

        /// <summary>
        /// For a dimension dataset: the Value column of the row whose Key column equals key, or null.
        /// </summary>
        public object FindValue(object key)
        {
            if (_values == null)
            {
                var keyColumn = Scheme.FirstOrDefault(r => r.ColumnType == AiDbColumnType.Key)?.Name;
                var valueColumn = Scheme.FirstOrDefault(r => r.ColumnType == AiDbColumnType.Value)?.Name;
                _values = new Dictionary<string, object>();
                if (keyColumn != null && valueColumn != null && DataTable.Columns.Contains(keyColumn) && DataTable.Columns.Contains(valueColumn))
                {
                    foreach (DataRow row in DataTable.Rows)
                        _values.TryAdd(row.AsString(keyColumn), row[valueColumn]);
                }
            }
            return _values.TryGetValue(Convert.ToString(key) ?? "", out var value) ? value : null;
        }

        /// <summary>
        /// Replaces each row's key in the column by the measure's value for it; keys the measure
        /// lacks stay. A column of another type than the values becomes a column of any value.
        /// </summary>
        public void FillMeasure(AiDbColumn column, IAiDbDataSet measure)
        {
            if (measure == null || measure.IsNullOrEmpty() || !DataTable.Columns.Contains(column.Name))
                return;
            var dataColumn = DataTable.Columns[column.Name];
            if (dataColumn.DataType != typeof(string) && dataColumn.DataType != typeof(object))
            {
                var anyColumn = new DataColumn(column.Name + "\u0001", typeof(object)) { Caption = dataColumn.Caption };
                DataTable.Columns.Add(anyColumn);
                foreach (DataRow row in DataTable.Rows)
                    row[anyColumn] = row[dataColumn];
                int ordinal = dataColumn.Ordinal;
                DataTable.Columns.Remove(dataColumn);
                anyColumn.ColumnName = column.Name;
                anyColumn.SetOrdinal(ordinal);
                dataColumn = anyColumn;
            }
            foreach (DataRow row in DataTable.Rows)
            {
                var value = measure.FindValue(row[dataColumn]);
                if (value != null)
                    row[dataColumn] = value;
            }
        }

        /// <summary>
        /// Keeps only the given columns, in the table and in the scheme.
        /// </summary>
        public void IntersectDataColumns(AiDbColumnCollection columns)
        {
            var names = columns.Select(r => r.Name).ToHashSet();
            foreach (var dataColumn in DataTable.Columns.Cast<DataColumn>().Where(r => !names.Contains(r.ColumnName)).ToList())
                DataTable.Columns.Remove(dataColumn);
            Scheme.RemoveAll(r => !names.Contains(r.Name));
        }
    }
}
