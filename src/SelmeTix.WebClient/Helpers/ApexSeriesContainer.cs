using System.Data;
using System.Text.Json.Serialization;
using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;
using SelmeTix.Helpers;

namespace SelmeTix.WebClient.Helpers
{
    /// <summary>
    /// ApexCharts series from rows: x values on the axis, y summed per x, one series per z value
    /// (or one series named after y when there is no z).
    /// </summary>
    public class ApexSeriesContainer
    {
        public AiDbColumn xColumn;
        public AiDbColumn yColumn;
        public AiDbColumn? zColumn;
        public int TopN = 1000;

        public List<ApexSerie> series = new List<ApexSerie>();
        public List<object> xaxis = new List<object>();
        public List<object> zaxis = new List<object>();

        readonly Dictionary<object, Dictionary<object, double>> _values = new Dictionary<object, Dictionary<object, double>>();

        /// <summary>
        /// One series per distinct z value, or a single one named after y.
        /// </summary>
        public void FillSeries(IEnumerable<DataRow> data)
        {
            zaxis = zColumn == null
                ? new List<object>() { yColumn.Title ?? yColumn.Name }
                : data.Select(r => r[zColumn.Name]).Distinct().ToList();
            foreach (var z in zaxis)
            {
                _values[z] = new Dictionary<object, double>();
            }
        }

        public void AddData(DataRow row)
        {
            var x = row[xColumn.Name];
            var z = zColumn == null ? zaxis[0] : row[zColumn.Name];
            if (!xaxis.Contains(x))
            {
                xaxis.Add(x);
            }
            _values[z][x] = _values[z].GetValueOrDefault(x) + row.AsDouble(yColumn.Name);
        }

        /// <summary>
        /// x values in sortable order, at most TopN of them.
        /// </summary>
        public void SortData()
        {
            xaxis = xaxis.OrderBy(r => r.ToSortable()).Take(TopN).ToList();
        }

        public void SortSeries()
        {
            zaxis = zaxis.OrderBy(r => r.ToSortable()).ToList();
        }

        /// <summary>
        /// Makes the series: per z, the sums in xaxis order (0 where a z has no row for an x).
        /// </summary>
        public void PackData()
        {
            series = zaxis.Select(z => new ApexSerie()
            {
                name = z?.ToString() ?? "",
                data = xaxis.Select(x => _values[z].GetValueOrDefault(x)).ToList(),
            }).ToList();
        }

        public class ApexSerie
        {
            public string name { get; set; }
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string type { get; set; }
            public List<double> data { get; set; }
        }
    }
}
