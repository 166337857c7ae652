using System.Data;
using System.Text.Json;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;
using SelmeTix.Engine;
using SelmeTix.Formula;
using Ralvelor.ServiceKit.Helpers;

namespace SelmeTix.WebClient.ViewModels.WidgetViewModel
{
    /// <summary>
    /// One widget with its items as columns, the filter it asks its query with, and the rows it got.
    /// </summary>
    public class WidgetItemViewModel
    {
        readonly WidgetContainerViewModel _container;

        public DashboardWidget Widget { get; }

        /// <summary>
        /// Widget items in OrderNum order; Columns holds one column per item in the same order.
        /// </summary>
        public List<DashboardWidgetItem> Items { get; }
        public AiDbColumnCollection Columns { get; } = new AiDbColumnCollection();

        public QueryFilter QueryFilter { get; }
        public IAiDbDataSet Data { get; private set; }

        public WidgetItemViewModel(WidgetContainerViewModel container, DashboardWidget widget, IFormulaService formulaService)
        {
            _container = container;
            Widget = widget;
            Items = (widget.Items ?? new List<DashboardWidgetItem>())
                .Where(r => r.SourceQueryItem != null)
                .OrderBy(r => r.OrderNum).ToList();
            foreach (var item in Items)
            {
                Columns.Add(new AiDbColumn()
                {
                    QueryId = item.SourceQueryItem.QueryId ?? Guid.Empty,
                    Name = item.SourceQueryItem.Name,
                    Title = StringHelper.IfNull(item.Title, item.SourceQueryItem.Title, item.SourceQueryItem.Name),
                    ColumnType = item.SourceQueryItem.AttrType,
                    DbType = item.SourceQueryItem.DataType,
                    AggrFunction = item.AggrFunction,
                });
            }
            QueryFilter = new QueryFilter(widget.Query);
        }

        /// <summary>
        /// Adds the conditions of the page's filter text, a JSON array of {key, type, values}, and
        /// the widget's own filters (the item's name equals the filter's value).
        /// </summary>
        public void AddFilter(string? filter)
        {
            if (!string.IsNullOrEmpty(filter))
            {
                foreach (var c in JsonSerializer.Deserialize<List<FilterCondition>>(filter) ?? new List<FilterCondition>())
                {
                    QueryFilter.Conditions.Add(new QueryFilter.Condition()
                    {
                        Key = c.key,
                        ConditionType = Enum.TryParse(c.type, true, out QueryFilter.ConditionType t) ? t : QueryFilter.ConditionType.Equal,
                        Values = c.values ?? new List<string>(),
                    });
                }
            }
            foreach (var f in (Widget.Filters ?? new List<DashboardWidgetFilter>()).Where(r => !r.IsDeleted && r.SourceQueryItemId != null))
            {
                var attr = f.SourceQueryItem ?? _container.Context.SourceQueryAttrs.Find(f.SourceQueryItemId);
                if (attr != null)
                {
                    QueryFilter.Conditions.Add(new QueryFilter.Condition() { Key = attr.Name, Values = new List<string>() { f.Value ?? "" } });
                }
            }
        }

        public void AddData(IAiDbDataSet data)
        {
            Data = data;
        }

        /// <summary>
        /// The item's column over the rows (all the data by default) by the item's aggregate; no
        /// aggregate sums.
        /// </summary>
        public double AggregateColumn(DashboardWidgetItem item, IEnumerable<DataRow>? rows = null)
        {
            rows ??= Data ?? Enumerable.Empty<DataRow>();
            var name = item.SourceQueryItem.Name;
            var values = rows.Where(r => r[name] != null && r[name] != DBNull.Value);
            switch (item.AggrFunction)
            {
                case AiDbColumnAggrFunction.Count:
                    return values.Count();
                case AiDbColumnAggrFunction.Uniques:
                    return values.Select(r => r[name]).Distinct().Count();
                case AiDbColumnAggrFunction.Avg:
                    return values.Any() ? values.Average(r => r.AsDouble(name)) : 0;
                case AiDbColumnAggrFunction.Min:
                    return values.Any() ? values.Min(r => r.AsDouble(name)) : 0;
                case AiDbColumnAggrFunction.Max:
                    return values.Any() ? values.Max(r => r.AsDouble(name)) : 0;
                default:
                    return values.Sum(r => r.AsDouble(name));
            }
        }

        /// <summary>
        /// All columns: those without an aggregate are the group keys, the others are aggregated.
        /// </summary>
        public AiDbColumnCollection GroupingColumns()
        {
            return Columns;
        }

        /// <summary>
        /// The items that are group keys (no aggregate).
        /// </summary>
        public List<DashboardWidgetItem> GroupingWidgetItems()
        {
            return Items.Where(r => r.AggrFunction == AiDbColumnAggrFunction.None).ToList();
        }

        /// <summary>
        /// Column names of the sorted items, in item order.
        /// </summary>
        public Dictionary<string, AiDbColumnSort> SortingColumns()
        {
            var result = new Dictionary<string, AiDbColumnSort>();
            foreach (var item in Items.Where(r => r.Sort != AiDbColumnSort.None))
            {
                result[item.SourceQueryItem.Name] = item.Sort;
            }
            return result;
        }

        /// <summary>
        /// Numbers and aggregates align right, the rest left.
        /// </summary>
        public string ColumnAlign(DashboardWidgetItem item)
        {
            var type = item.SourceQueryItem?.DataType;
            return item.AggrFunction != AiDbColumnAggrFunction.None || type == AiDbType.Integer || type == AiDbType.Double ? "text-end" : "text-start";
        }

        class FilterCondition
        {
            public string key { get; set; } = "";
            public string? type { get; set; }
            public List<string>? values { get; set; }
        }
    }
}
