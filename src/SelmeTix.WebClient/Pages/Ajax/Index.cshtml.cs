/*
 * Serves the AJAX data requests behind dashboard widgets, plus two maintenance actions: one clears
 * the query engine's cache and one runs every visible widget query on published dashboards.
 * OnGetData loads a widget with its items, filters and query, then builds a WidgetItemViewModel
 * that applies the request filter and receives the engine's data set. It then dispatches on widget
 * type, and sometimes on sub-type, to a Razor partial or to a JSON builder. Chart, pie and
 * speedometer builders reshape the view model's rows into series and axis arrays, aggregating per
 * x value where needed.
 */
using SelmeTix.Common;
using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;
using SelmeTix.Engine;
using SelmeTix.Formula;
using SelmeTix.Helpers;
using SelmeTix.WebClient.Helpers;
using SelmeTix.WebClient.ViewModels.WidgetViewModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace SelmeTix.WebClient.Pages.Ajax
{
	/// <summary>
	/// Antiforgery validation is skipped, so OnPostData is accepted without a token.
	/// </summary>
	[IgnoreAntiforgeryToken]
	public class IndexModel : PageModel
	{
		readonly AppDbContext _context;
		readonly IQueryEngine _engine;
		readonly ILogger<IndexModel> _logger;
		readonly IFormulaService _formulaService;
		readonly WidgetContainerViewModel _container;
		
		/// <summary>
		/// Fallback row limit for charts when the widget features give no TopN.
		/// </summary>
		int MAX_CHART_ROW_COUNT = 1000;

		public IndexModel(AppDbContext context, IQueryEngine engine, ILogger<IndexModel> logger, IFormulaService formulaService)
		{
			_context = context;
			_engine = engine;
			_logger = logger;
			_formulaService = formulaService;
			// One container per page instance, sharing this request's context and logger with
			// every widget view model built here.
			_container = new WidgetContainerViewModel(_context, _logger);
		}

		public void OnGet()
		{
		
		}

		public IActionResult OnGetClearCash()
		{
			_engine.ClearCache();
			return RedirectToPage("/Dashboard");
		}

		/// <summary>
		/// Runs the query of each visible widget on each published dashboard through the engine and
		/// discards the results. It answers 200 with the number of queries run.
		/// </summary>
		public IActionResult OnGetHeatQueries()
		{
			int queryCount = 0;
			var list = _context.Dashboards.Include(r=>r.Widgets).Where(r => r.Published).ToList();
			foreach(var d in list)
			{
				foreach(var w in d.Widgets.Where(r=>r.IsVisible))
				{
					if(w.QueryId!=null)
					{
						queryCount++;
						// The null check above means the Guid.Empty fallback is never used here.
						_engine.DataSet(w.QueryId ?? Guid.Empty);
					}
				}
			}
			// заглушка для разогрева
			return StatusCode(200, queryCount);
		}

		/// <summary>
		/// POST shares the GET path, so a client can send a long filter in the body instead of the
		/// query string.
		/// </summary>
		public IActionResult OnPostData(Guid id, string? filter)
		{
			return OnGetData(id, filter);
		}

		public IActionResult OnGetData(Guid id, string? filter)
		{
			_logger.LogInformation($"OnGetData {id} - start");
			// Items with their source query items, Filters and Query are eagerly loaded because
			// the view model and DataSet read them right after.
			var widget = _context.DashboardWidgets
									.Include(r => r.Items).ThenInclude(r => r.SourceQueryItem)
									.Include(r => r.Filters)
									.Include(r => r.Query)
									.FirstOrDefault(r => r.Id == id);
			if (widget == null)
			{
				return BadRequest();
			}
			var widgetModel = new WidgetItemViewModel(_container, widget, _formulaService);
			// The filter must be applied before DataSet, because QueryFilter is passed to the
			// engine on the next line.
			widgetModel.AddFilter(filter);
			widgetModel.AddData(_engine.DataSet(widget.Query, widgetModel.Columns, widgetModel.QueryFilter));

			_logger.LogInformation($"OnGetData {id} - data { widget.Name}");
			switch (widget.WidgetType)
			{
				case WidgetType.Filter:
				case WidgetType.FilterMulty:
					return GetFilterData(widgetModel);

				case WidgetType.Line:
				case WidgetType.Bar:
				{
					Console.WriteLine();
					return GetChart2Data(widgetModel);
				}
				case WidgetType.Pie:
					return GetPieData(widgetModel);

				case WidgetType.Value:
					return widget.GetFeatures().WidgetSubType == "Speedometer" ? GetSpeedometerData(widgetModel) : GetValueData(widgetModel);

				case WidgetType.Grid:
					return widget.GetFeatures().WidgetSubType == "Schedule" ? GetScheduleData(widgetModel) : GetGridData(widgetModel);

				case WidgetType.Matrix:
					return GetMatrixData(widgetModel);

				case WidgetType.Card:
					return GetCardData(widgetModel);

				case WidgetType.Custom:
					return GetCustomData(widgetModel);

				default:
					return BadRequest();
			}
		}

		/// <summary>
		/// This and the other Partial-returning builders render the widget's HTML fragment from the
		/// view model without reshaping data.
		/// </summary>
		public IActionResult GetFilterData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Filter_Data", item);
		}

		public IActionResult GetValueData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Value_Data", item);
		}

		public IActionResult GetGridData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Grid_Data", item);
		}

		public IActionResult GetMatrixData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Matrix_Data", item);
		}

		public IActionResult GetScheduleData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Schedule_Data", item);
		}

		public IActionResult GetCustomData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Custom_Data", item);
		}

		public IActionResult GetSpeedometerData(WidgetItemViewModel item)
		{
			// Only the first item is aggregated. The gauge range is always fixed at 0–100,
			// whatever the data.
			var col = item.Items.FirstOrDefault(); // всегда один

			if (col == null)
			{
				return new JsonResult(null);
			}

			var val = item.AggregateColumn(col);

			return new JsonResult(new { min = 0, max = 100, value = val });
		}

		/// <summary>
		/// Needs at least two columns: the first is the x axis, the second the y value, and an
		/// optional third splits rows into series. Rows that AddData rejects are logged and
		/// skipped, so one bad row does not fail the chart.
		/// </summary>
		public IActionResult GetChart2Data(WidgetItemViewModel item)
		{
			if (item.Columns.Count() < 2 || item?.Data == null)
			{
				return new JsonResult(null);
			}

			var cont = new ApexSeriesContainer();
			cont.xColumn = item.Columns.FirstOrDefault();
			var xItem = item.Items.FirstOrDefault();
			cont.yColumn = item.Columns.Skip(1).FirstOrDefault();

			cont.zColumn = item.Columns.Skip(2).FirstOrDefault();
			var zItem = item.Items.Skip(2).FirstOrDefault();

			// A TopN in the widget features overrides the 1000-row default.
			cont.TopN = item.Widget.GetFeatures().TopN ?? MAX_CHART_ROW_COUNT;

			cont.FillSeries(item.Data);

			foreach (var r in item.Data)
			{
				try
				{
					cont.AddData(r);
				}
				catch (Exception x)
				{
					_logger.LogError(x, "GetChart2Data - AddData");
				}
			}

			cont.SortData();
			cont.SortSeries();

			cont.PackData();

			// перевод в линию - пока хак
			if(item.Widget.GetFeatures().MixedChart && cont.series.Count==2)
			{
				cont.series[0].type = "column";
				cont.series[1].type = "line";
			}

			// формат x
			if (!string.IsNullOrEmpty(xItem.DataFormat))
			{
				// The x labels are formatted with the first item's DataFormat. The z format, when
				// present, renames series and rewrites zaxis, but only series and xaxis are
				// returned.
				cont.xaxis = cont.xaxis.Select(x => _GetFormattedData(x, xItem.DataFormat)).ToList();
			}

			// формат z
			if (!string.IsNullOrEmpty(zItem?.DataFormat))
			{
				for(int sx=0;sx < cont.series.Count;sx++)
				{
					cont.series[sx].name = _GetFormattedData(cont.series[sx].name, zItem.DataFormat).ToString();
				}
				cont.zaxis = cont.zaxis.Select(x => _GetFormattedData(x, zItem.DataFormat)).ToList();
			}

			return new JsonResult(new { series = cont.series, xaxis = cont.xaxis });
		}

		/// <summary>
		/// Translates a raw axis or series value for a named format, compared case-insensitively.
		/// For example, "monthname" turns 3 into "March" and "monthsname" turns it into "Mar", both
		/// with the invariant culture. The two label formats map a small fixed set of lowercase
		/// labels to English text. Any value or format that matches no case is returned unchanged.
		/// </summary>
		private object _GetFormattedData(object? x, string fmt)
		{
			if (fmt.ToLower()=="monthname") 
			{
				if(Int32.TryParse(x.ToString(), out int month)) 
				{
					return new DateTime(2000, month, 1).ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			if (fmt.ToLower() == "monthsname")
			{
				if (Int32.TryParse(x.ToString(), out int mon))
				{
					return new DateTime(2000, mon, 1).ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			if(fmt.ToLower() == "budgettype")
			{
				if (x?.ToString()?.ToLower() == "план") return "budget"; 
				if (x?.ToString()?.ToLower() == "факт") return "actual";
			}
			if (fmt.ToLower() == "profittype")
			{
				if (x?.ToString()?.ToLower() == "валовая прибыль") return "Gross profit";
				if (x?.ToString()?.ToLower() == "выручка") return "Revenue";
				if (x?.ToString()?.ToLower() == "чистая прибыль") return "Net profit";
			}
			return x;
		}

		public IActionResult GetChartData(WidgetItemViewModel item)
		{
			// With two or fewer columns there is a single series: the series column is the x
			// column, and the series is named after the last column's title.
			bool isSimpleMap = item.Columns.Count() <= 2;
			int topN = item.Widget.GetFeatures().TopN ?? MAX_CHART_ROW_COUNT;

			JsonObject data = new JsonObject();
			if(item.Data == null)
			{
				return new JsonResult(data);
			}

			var result = new Dictionary<string, Dictionary<object, double>>();
			if (item.Data.IsNullOrEmpty() || item.Columns.Count() < 2)
			{
				return new JsonResult(result);
			}

			var col1 = item.Columns.FirstOrDefault();
			if (col1 == null)
			{
				return new JsonResult(result);
			}

			var col2 = isSimpleMap ? col1 : item.Columns.Skip(1).FirstOrDefault();
			var col3 = item.Columns.LastOrDefault();
			var lastItem = item.Items.LastOrDefault();
			if (col1 == null || col3 == null)
			{
				return new JsonResult(result);
			}

			// The dictionary works as a distinct set of x values, keyed and valued by the first
			// column.
			var xAxis = new Dictionary<object, object>();
			foreach (DataRow dr in item.Data)
			{
				xAxis[dr[col1.Name]] = dr[col1.Name];
			}

			data["xaxis"] = new JsonArray();
			foreach (var o in xAxis.OrderBy(r => r.Key.ToSortable()))
			{
				(data["xaxis"] as JsonArray).Add(o.Key);
			}

            var serie = new Dictionary<object, object>();

			if (isSimpleMap)
			{
				serie[col3.Title] = "";
			}
			else
			{
				foreach (DataRow dr in item.Data)
				{
					var seriesKey = dr[col2.Name];
					if (seriesKey != DBNull.Value)
					{
						serie[seriesKey] = dr[col2.Name];
					}
				}
			}

			data["series"] = new JsonArray();

			List<KeyValuePair<object, double?>> totals = null;

			// Each series gets an entry for every x value, starting at null, so all series share
			// the same x keys before aggregation.
			foreach (var d in serie.OrderBy(r => r.Key))
			{
				var xValues = new Dictionary<object, double?>();
				foreach (var r in xAxis.OrderBy(r => r.Key.ToSortable()))
				{
					xValues[r.Key] = null;
				}
				var uniqueValues = new Dictionary<object, List<string>>();
				var avgCounts = new Dictionary<object, int>();
				foreach (DataRow dr in item.Data)
				{
					// In a simple map every row counts; otherwise only rows whose series column
					// text matches this series count.
					if (isSimpleMap || dr[col2.Name].ToString() == d.Value.ToString())
					{
						var xValue = xValues[dr[col1.Name]];
						switch (col3.AggrFunction)
						{
							case AiDbColumnAggrFunction.None:
								// With no aggregate function, the value is the row count per x
								// value.
								xValues[dr[col1.Name]] = (xValue ?? 0) + 1;
								break;

							case AiDbColumnAggrFunction.Uniques:
								// Uniques counts distinct string values of the last column per x
								// value, and null counts as the empty string.
								var uniqueKey = dr.AsString(col3.Name) ?? "";
								if (!uniqueValues.ContainsKey(dr[col1.Name]))
								{
									uniqueValues[dr[col1.Name]] = new List<string>();
								}
								if (uniqueValues[dr[col1.Name]].Contains(uniqueKey))
								{
									break;
								}
								xValues[dr[col1.Name]] = (xValue ?? 0) + 1;
								uniqueValues[dr[col1.Name]].Add(uniqueKey);
								break;

							case AiDbColumnAggrFunction.Avg:
								var avgVal = dr.AsDouble(col3.Name);
								if (!avgCounts.ContainsKey(dr[col1.Name]))
								{
									avgCounts[dr[col1.Name]] = 0;
								}
								avgCounts[dr[col1.Name]]++;
								xValue = xValues[dr[col1.Name]];
								if (xValue == null)
								{
									xValues[dr[col1.Name]] = 0;
								}
								// Running mean: with values 4 then 6, the first pass gives
								// (0·0+4)/1=4 and the second gives (4·1+6)/2=5.
								xValues[dr[col1.Name]] = (((xValues[dr[col1.Name]] * (avgCounts[dr[col1.Name]] - 1)) + avgVal) / avgCounts[dr[col1.Name]]);
								break;

							case AiDbColumnAggrFunction.Max:
								var val = dr.AsDouble(col3.Name);
								xValues[dr[col1.Name]] = Math.Max(val, xValue ?? val);
								break;

                            case AiDbColumnAggrFunction.Min:
                                var minVal = dr.AsDouble(col3.Name);
                                xValues[dr[col1.Name]] = Math.Min(minVal, xValue ?? minVal);
                                break;

                            default:
								// For any other aggregate the values are summed, read as double or
								// int by the column's declared type.
								if (col3.DbType == AiDbType.Double)
								{
									xValues[dr[col1.Name]] = (xValue ?? 0) + dr.AsDouble(col3.Name);
								}
								else
								{
									xValues[dr[col1.Name]] = (xValue ?? 0) + dr.AsInt(col3.Name);
								}
								break;
						}
					}
				}


				// сортировка по значениям (для Pie)
				var total = xValues.OrderBy(r => r.Key.ToSortable()).Take(topN);
				// Only a simple map, such as a pie, is reordered by value according to the last
				// item's Sort; otherwise x values stay in key order. Either way only the first
				// topN are kept.
				if (isSimpleMap)
				{
					if(lastItem.Sort == AiDbColumnSort.Asc)
					{
						total = xValues.OrderBy(r => r.Value.ToSortable()).Take(topN);
					}
                    if (lastItem.Sort == AiDbColumnSort.Desc)
                    {
                        total = xValues.OrderByDescending(r => r.Value.ToSortable()).Take(topN);
                    }
				}
				JsonObject ser1 = new JsonObject();
				ser1["name"] = d.Key.ToString() ?? "";
				ser1["data"] = new JsonArray();
				// xaxis is rebuilt for every series, so the returned axis follows the last series'
				// order and topN cut.
				data["xaxis"] = new JsonArray();
				totals = total.ToList();
				foreach (var p in totals)
				{
					(ser1["data"] as JsonArray).Add(p.Value);
					(data["xaxis"] as JsonArray).Add(p.Key);
				}
				(data["series"] as JsonArray).Add(ser1);
				if (string.IsNullOrEmpty(ser1["name"].ToString()))
				{
					// Runs after the series is added, but ser1 is the same node, so the "-"
					// placeholder still shows in the output.
					ser1["name"] = "-";
				}
			}

			// сортировка по значениям общая (Bar)
			if (!isSimpleMap && lastItem.Sort == AiDbColumnSort.Asc)
			{
				// Series are ranked by the sum of their data values. The old array is cleared
				// first because a System.Text.Json node can belong to only one parent, and
				// re-adding nodes that still have a parent throws.
				var sortedSeries = (data["series"] as JsonArray).OrderBy(r => _getValueWeight(r)).ToArray();
				(data["series"] as JsonArray).Clear();
				data["series"] = new JsonArray(sortedSeries);
			}
			if (!isSimpleMap && lastItem.Sort == AiDbColumnSort.Desc)
			{
				var sortedSeries = (data["series"] as JsonArray).OrderByDescending(r => _getValueWeight(r)).ToArray();
				(data["series"] as JsonArray).Clear();
				data["series"] = new JsonArray(sortedSeries);
			}

			return new JsonResult(data);
		}

		/// <summary>
		/// Gives a series object the sum of its data values, counting nulls as zero. Any other node
		/// is returned as is.
		/// </summary>
		private object _getValueWeight(JsonNode node)
		{
			if (node is JsonObject)
			{
				if ((node as JsonObject).ContainsKey("data"))
				{

					var v = (node as JsonObject)["data"] as JsonArray;
					return v.Sum(r => r?.GetValue<double?>() ?? 0);
				}
			}
			return node;
		}

		/// <summary>
		/// Groups rows by the non-empty text of the first column and sums the last column as double
		/// for each key. The groups are ordered by sum when the last item has a sort, and by key
		/// otherwise.
		/// </summary>
		public IActionResult GetPieData(WidgetItemViewModel item)
		{
			JsonObject json = new JsonObject();

			var result = new Dictionary<string, double>();
			var col1 = item.Columns.FirstOrDefault();
			var col3 = item.Columns.LastOrDefault();
			if (col1 == null || col3 == null || item.Data == null)
			{
				return new JsonResult(json);
			}
			var keyColumnName = col1.Name;
			var dataColumnName = col3.Name;
			var lastItem = item.Items.LastOrDefault();

			// Группировать и отсортировать данные в статистике
			var data = item.Data.Where(row => !string.IsNullOrEmpty(row.AsString(keyColumnName))).GroupBy(
				row => row.AsString(keyColumnName),
				row => row,
				(key, g) => new { key, sum = g.Sum(t => t.AsDouble(dataColumnName)) }
			).ToList();

			if (lastItem.Sort == AiDbColumnSort.Asc)
			{
				data = data.OrderBy(r => r.sum).ToList();
			}
			else if (lastItem.Sort == AiDbColumnSort.Desc)
			{
				data = data.OrderByDescending(r => r.sum).ToList();
			}
			else
			{
				data = data.OrderBy(r => r.key).ToList();
			}

			// Labels and values are stored as JSON-encoded strings, not arrays: keys A and B with
			// sums 3 and 5 give labels "[\"A\",\"B\"]" and series "[3.0,5.0]", which the client
			// must parse again.
			json["labels"] = JsonConvert.SerializeObject(data.Select(r => r.key).ToList());
			json["series"] = JsonConvert.SerializeObject(data.Select(r => r.sum).ToList());

			return new JsonResult(json);
		}

		public IActionResult GetCardData(WidgetItemViewModel item)
		{
			return Partial("Controls/Widget/Card_Data", item);
		}
	}
}
