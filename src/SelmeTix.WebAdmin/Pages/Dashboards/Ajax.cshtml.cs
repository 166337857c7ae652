/*
 * AJAX handlers for the dashboard editor. They create a widget, save the whole layout in one post,
 * render a widget's properties panel, and move a widget within a named cradle. All handlers share
 * the request's AppDbContext and save their own changes before replying with JSON or a partial
 * view.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.ViewModels.DashboardModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class AjaxModel : PageModel
    {
        private readonly AppDbContext _context;
        private readonly ILogger<AjaxModel> _logger;

        public AjaxModel(AppDbContext context, ILogger<AjaxModel> logger)
        {
            _context = context;
            _logger = logger;
        }


        public void OnGet()
        {
        }

        /// <summary>
        /// Stores an empty widget of the given type right away, so the client receives its
        /// generated Id and other stored fields in the JSON reply.
        /// </summary>
        public IActionResult OnPostCreateNewItem(Guid dashboard, WidgetType widgetType)
        {
            var item = new DashboardWidget()
            {
                DashboardId = dashboard,
                WidgetType = widgetType,
            };
            _context.Add(item);
            _context.SaveChanges();
            return new JsonResult(item);
        }

        /// <summary>
        /// Synchronises the stored widgets with the posted list. Every stored widget is first
        /// marked deleted. Each posted widget with a known Id updates and unmarks its match, and an
        /// unknown Id is added as new. Widgets still marked are then deleted. For example, stored
        /// {A,B} and posted {B,C} updates B, adds C and removes A.
        /// </summary>
        public IActionResult OnPostSaveDashboard(Guid dashboard, string data)
        {
            var savedWidgets = _context.DashboardWidgets
                .Where(r => r.DashboardId == dashboard)
                .ToList();

            savedWidgets.ForEach(widget => widget.IsDeleted = true);

            // A JSON "null" becomes an empty list, which removes every widget of the dashboard.
            // Invalid JSON throws.
            var widgetsToSave = JsonSerializer.Deserialize<List<DashboardWidget>>(data) ?? new List<DashboardWidget>();

            foreach (var widgetToSave in widgetsToSave)
            {
                var savedWidget = savedWidgets.FirstOrDefault(r => r.Id == widgetToSave.Id);
                if (savedWidget == null)
                {
                    // New widgets are always attached to this dashboard, whatever DashboardId the
                    // client sent.
                    widgetToSave.DashboardId = dashboard;
                    _context.DashboardWidgets.Add(widgetToSave);
                }
                else
                {
                    // Only position, size and type are copied from the client. Other stored fields
                    // keep their values.
                    savedWidget.x = widgetToSave.x;
                    savedWidget.y = widgetToSave.y;
                    savedWidget.width = widgetToSave.width;
                    savedWidget.height = widgetToSave.height;
                    savedWidget.WidgetType = widgetToSave.WidgetType;
                    savedWidget.IsDeleted = false;
                }
            }

            // Marked widgets are removed from the database, not just left flagged.
            _context.DashboardWidgets.RemoveRange(savedWidgets.Where(r => r.IsDeleted));

            _context.SaveChanges();
            return new JsonResult("ok");
        }

        /// <summary>
        /// GET twin of OnPostCreateNewItem with the same behaviour.
        /// </summary>
        public IActionResult OnGetCreateNewItem(Guid dashboard, WidgetType widgetType)
        {
            var item = new DashboardWidget()
            {
                DashboardId = dashboard,
                WidgetType = widgetType,
            };
            _context.Add(item);
            _context.SaveChanges();
            return new JsonResult(item);
        }

        /// <summary>
        /// Renders the properties partial from the posted widget data. Nothing is read from or
        /// written to the database.
        /// </summary>
        public IActionResult OnPostProperties(Guid dashboard, Guid uid, DashboardWidget data)
        {
            return Partial("Controls/Properties", new WidgetViewModel(uid, data));
        }

        /// <summary>
        /// Moves a widget into a cradle just after another widget, or first when after is empty or
        /// unknown. Existing orders are doubled to open gaps, the widget gets after's new order +
        /// 1, and the list is renumbered from 1. For example, orders 1,2,3 become 2,4,6. Placing
        /// after the widget that had 2 gives the moved widget 5, and the final order is 1,2,3,4.
        /// </summary>
        public IActionResult OnPostSortWidgetItemAfter(Guid dashboard, string cradle, Guid widget, Guid? after)
        {
            // Missing parameters produce a text reply rather than an error status.
            if (GuidHelper.IsNullOrEmpty(dashboard) || string.IsNullOrEmpty(cradle) || GuidHelper.IsNullOrEmpty(widget))
            {
                //Игнорируем
                return new JsonResult("Empty parameter");
            }

            var widgetModel = _context.DashboardWidgets.FirstOrDefault(r => r.Id == widget);
            if (widgetModel == null)
            {
                //Игнорируем
                return new JsonResult("NotFound");
            }
            DashboardWidget? afterWidgetModel = null;
            if (!GuidHelper.IsNullOrEmpty(after))
            {
                // This entity is tracked, so the query below returns the same instance and its
                // OrderNum is doubled too when it sits in this cradle.
                afterWidgetModel = _context.DashboardWidgets.FirstOrDefault(r => r.Id == after);
            }

            widgetModel.TemplateCradle = cradle;

            //Присваиваем условный нум, что бы потом отсортировать
            var otherWidgetModels = _context.DashboardWidgets.Where(r => r.DashboardId == dashboard && r.TemplateCradle == cradle).ToList();
            otherWidgetModels.ForEach(c =>
            {
                // Widgets without an order stay null and sort before all numbered ones.
                c.OrderNum = c.OrderNum.HasValue ? c.OrderNum.Value * 2 : null;
            });
            // Covers a widget that comes from another cradle and so was not in the list.
            if (!otherWidgetModels.Contains(widgetModel))
            {
                otherWidgetModels.Add(widgetModel);
            }
            widgetModel.OrderNum = (afterWidgetModel?.OrderNum ?? 0) + 1;

            //Пересчитываем
            var sort = 1;
            foreach (var w in otherWidgetModels.OrderBy(r => r.OrderNum))
            {
                w.OrderNum = sort++;
            }

            _context.SaveChanges();
            // The reply echoes the widget's final position.
            return new JsonResult($"Ok ({widgetModel.OrderNum})");
        }
    }
}
