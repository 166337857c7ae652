/*
 * Renders the client-side scripts and styles for a dashboard details page as one fixed block of
 * markup, writing the current dashboard id into two places. The first script submits a row's form
 * when its done checkbox is clicked. The second moves widgets into their named containers, adds an
 * add-widget link to each container, makes the containers sortable across each other and posts
 * every reorder to an Ajax handler. The framework fills the properties marked for injection before
 * rendering starts.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Razor.Hosting;

[assembly: RazorCompiledItem(typeof(SelmeTix.WebAdmin.Pages.Dashboards.Controls.Details.Pages_Dashboards_Controls_Details_Scripts), "mvc.1.0.view", "/Pages/Dashboards/Controls/Details/Scripts.cshtml")]

namespace SelmeTix.WebAdmin.Pages.Dashboards.Controls.Details {
/// <summary>
/// The identifier ties this class to the Scripts.cshtml view path, the same path named in the
/// assembly attribute above.
/// </summary>
[RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Dashboards/Controls/Details/Scripts.cshtml")]
[CreateNewOnMetadataUpdate]
internal sealed class Pages_Dashboards_Controls_Details_Scripts : Microsoft.AspNetCore.Mvc.Razor.RazorPage<SelmeTix.WebAdmin.Pages.Dashboards.DetailsModel> {
	/// <summary>
	/// Writes the literal markup in order, with the HTML-encoded dashboard id placed between the
	/// pieces; nothing is awaited, so all output is written synchronously.
	/// </summary>
	public override async Task ExecuteAsync() {
		WriteLiteral("\r\n");
		// The checkbox is disabled before the form is submitted, so a second click cannot post
		// again while the page reloads; the row gets the done class at once as visual feedback.
		WriteLiteral("<script>\r\n    $(document).ready(function () {\r\n        $(\u0027.done-checkbox\u0027).on(\u0027click\u0027, function (e) {\r\n            markCompleted(e.target);\r\n        });\r\n    });\r\n\r\n    function markCompleted(checkbox) {\r\n        checkbox.disabled = true;\r\n        var row = checkbox.closest(\u0027tr\u0027);\r\n        $(row).addClass(\u0027done\u0027);\r\n        var form = checkbox.closest(\u0027form\u0027);\r\n        form.submit();\r\n    }\r\n</script>\r\n\r\n");
		// A widget whose data-cradle names no existing id falls back to the last non-widget div
		// with an id inside .dsh-markup; if there is no such div, the widget stays where it is.
		// Widgets are moved before the cradle loop below runs, so each add link is appended after
		// the widgets and ends up last in its container.
		WriteLiteral("<script>\r\n    console.log(111);\r\n    $(function () {\r\n        $(\u0027.widget\u0027).each(function (id, el) {\r\n            if ($(el).data(\"cradle\")) {\r\n                console.log($(el).data(\"cradle\"));\r\n                //var element = $(\u0027#childNode\u0027).detach();\r\n                var $cradle = $(\u0027#\u0027 + $(el).data(\"cradle\"));\r\n                if ($cradle.length == 0)\r\n                    $cradle = $(\".dsh-markup div[id]:not(.widget)\").last();\r\n                if ($cradle.length > 0)\r\n                    $cradle.append($(el));\r\n            }\r\n        });\r\n\r\n        $(\".dsh-markup div[id]:not(.widget)\").each(function (idx, el) {\r\n            console.log($(el).data(\"cradle\"));\r\n            $(el).addClass(\"dsh-widget-cradle\");\r\n            $(el).append(\"<div class=\u0027dsh-add\u0027>\"+\r\n                             \"<a href=\u0027/Dashboards/Widget?dashboardid=");
		// Reads Model.Dashboard without a null check, so the model must have Dashboard set when
		// this view renders.
		Write(Model.Dashboard.Id);
		// The browser adds each container's own id, giving links like
		// /Dashboards/Widget?dashboardid=<dashboard id>&cradle=<div id>.
		WriteLiteral("&cradle=\"+el.id+\"\'>\"+\r\n                                \"<i class=\'fa fa-plus-square\'></i>\"+\r\n                                //\"<img src=\'/images/widget-plus.svg\' />\"+\r\n                             \"</a>\"+\r\n                         \"</div>\")\r\n        });\r\n\r\n        initTabs(\"dashboard_details_activetab\");\r\n\r\n        $(\".dsh-widget-cradle\").sortable({\r\n            appendTo: document.body,\r\n            connectWith: \".dsh-widget-cradle\",\r\n            helper: \u0027clone\u0027,\r\n            update: function (event, ui) {\r\n                console.log(\u0027update\u0027, event, ui);\r\n                var widget = ui.item[0].id;\r\n                var cradle = $(\"#\" + widget).closest(\".dsh-widget-cradle\").attr(\"id\");\r\n                var after = $(\"#\"+widget).prev(\".widget\").attr(\"id\");\r\n                console.log(\'id\', cradle, widget, after);\r\n                $.ajax({\r\n                    //public IActionResult OnPostSortWidgetItemAfter(Guid dashboard, string cradle, Guid widget, Guid? after)\r\n                    url:" +
" \"/Dashboards/Ajax?");
		// The posted after value is the id of the preceding widget in the same container, and it
		// is undefined for a widget dropped first in its container.
		WriteLiteral("handler=SortWidgetItemAfter\",\r\n                    method: \"POST\",\r\n                    data: { dashboard: \'");
		// Uses the null-conditional form, so a null Dashboard writes nothing between the quotes.
		Write(Model.Dashboard?.Id);
		// Both outcomes are only logged to the console, and the widget order on the page is not
		// restored if the server rejects the new order.
		WriteLiteral("\', cradle, widget, after },\r\n                    error: function(jqXHR, status, errorThrown){\r\n                        console.log(\'SortWidgetItemAfter Error\', errorThrown, status)\r\n                    },\r\n                    success: function(data, status, jqXHR)\r\n                    {\r\n                        console.log(\'SortWidgetItemAfter Success\', data, status)\r\n                    }\r\n                });\r\n            }\r\n        });\r\n    });\r\n</script>\r\n\r\n");
		// The 25px bottom padding on cradles leaves room for the absolutely positioned add link
		// pinned to their bottom edge.
		WriteLiteral("<style>\r\n    .dsh-add {\r\n        position: absolute;\r\n        bottom: 0px;\r\n        text-align: center;\r\n    }\r\n    .dsh-add:hover a i {\r\n        color: #0d6efd;\r\n    }\r\n    .dsh-widget-cradle {\r\n        padding-bottom: 25px !important;\r\n    }\r\n\r\n    .dddsh-add:after {\r\n        content: \"\";\r\n        width: 25px;\r\n        height: 25px;\r\n        cursor: pointer;\r\n        background: url(\"/images/widget-plus.svg\") no-repeat;\r\n        position: absolute;\r\n        bottom: 0px;\r\n        left: 50%;\r\n        left: calc(50% - 12px);\r\n        display: block;\r\n        pointer-events: all;\r\n    }\r\n</style>");
	}
	#pragma warning disable 1998
	/// <summary>
	/// The RazorInject attribute has the framework's page activator assign these properties before
	/// ExecuteAsync runs, and the private setters keep other code from replacing them.
	/// </summary>
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public SelmeTix.Data.AppDbContext _context {
		get;
		private set;
	}
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public Microsoft.Extensions.Localization.IStringLocalizer<SharedResource> _localizer {
		get;
		private set;
	}
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider {
		get;
		private set;
	}
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public Microsoft.AspNetCore.Mvc.IUrlHelper Url {
		get;
		private set;
	}
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component {
		get;
		private set;
	}
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json {
		get;
		private set;
	}
	[Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
	public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SelmeTix.WebAdmin.Pages.Dashboards.DetailsModel> Html {
		get;
		private set;
	}
}
}
