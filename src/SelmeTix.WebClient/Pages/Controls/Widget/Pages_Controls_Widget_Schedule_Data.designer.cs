[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(SelmeTix.WebClient.Pages.Controls.Widget.Pages_Controls_Widget_Schedule_Data), @"mvc.1.0.view", @"/Pages/Controls/Widget/Schedule_Data.cshtml")]
namespace SelmeTix.WebClient.Pages.Controls.Widget
{
#line default
#line hidden

    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.TagHelpers;
    using global::Microsoft.AspNetCore.Identity;
#nullable restore
#line 1 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using SelmeTix.Data;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using SelmeTix.Data.Model;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using SelmeTix.Data.Model.DashboardModel;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Pages/Controls/Widget/Schedule_Data.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using SelmeTix.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using SelmeTix.Database.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using System.Data

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 8 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using Ralvelor.ServiceKit.Helpers

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 9 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using System.Data.Common

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 10 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using Microsoft.EntityFrameworkCore

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 11 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using System.Linq.Expressions

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 12 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using System.Linq.Dynamic.Core

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 13 "/Pages/Controls/Widget/Schedule_Data.cshtml"
using SelmeTix.Database.Model

#line default
#line hidden
#nullable disable
;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"d103bbb8efbf6634616f4271e5faad5d2526ab0edbed95487e97afd777da0b4a", @"/Pages/Controls/Widget/Schedule_Data.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"315eec79e883a3858f0d1dc6919dfd45446ef8963e2764310811bf9da7b3b49a", @"/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Controls/Widget/Schedule_Data.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Controls_Widget_Schedule_Data : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SelmeTix.WebClient.ViewModels.WidgetViewModel.WidgetItemViewModel>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_ItemCardProgress", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 16 "/Pages/Controls/Widget/Schedule_Data.cshtml"
  
 
    string id = $"{Model.Widget.Id}";
    var speed = 20_000;  // 20 секунд

    var widget = Model.Widget;
    var style = "";
    if (!string.IsNullOrEmpty(widget.x) || !string.IsNullOrEmpty(widget.y)) style = $"position: absolute; top: {widget.y}; left: {widget.x}; ";
    if (!string.IsNullOrEmpty(widget.width)) style += $"width: {widget.width}; min-width: {widget.width}; max-width: {widget.width}; ";
    if (!string.IsNullOrEmpty(widget.height)) style += $"height: {widget.height}; min-height: {widget.height}; max-height: {widget.height}; overflow-y: auto; ";

    Dictionary<Guid, double> totals = new Dictionary<Guid, double>();
    Dictionary<Guid, string> styles = new Dictionary<Guid, string>();

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n<div");
            BeginWriteAttribute("style", " style=\"", 902, "\"", 916, 1);
#nullable restore
#line 34 "/Pages/Controls/Widget/Schedule_Data.cshtml"
WriteAttributeValue("", 910, style, 910, 6, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\r\n");
#nullable restore
#line 35 "/Pages/Controls/Widget/Schedule_Data.cshtml"
       if (Model.Data != null && !Model.Data.IsNullOrEmpty())
      {

        // Сортируем Поля
        var Columns = Model.Widget.Items.OrderBy(r => r.OrderNum);

#line default
#line hidden
#nullable disable
            WriteLiteral("<div class=\"page-table m-t-20 w-100 pb-2 p-r-2\">\r\n\r\n    <!-- HEADER -->\r\n    <div class=\"page-table-row page-table-thead\">\r\n");
#nullable restore
#line 43 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                 foreach (DashboardWidgetItem r in Columns)
                {
                    if (!string.IsNullOrEmpty(r.Aggregate)) totals[r.Id] = 0;

                    styles[r.Id] = "";
                    if (!string.IsNullOrEmpty(r.Width)) styles[r.Id] += $"width: {r.Width}; ";
                    if (r.Width == "0") styles[r.Id] += "display: none; ";

#line default
#line hidden
#nullable disable
            WriteLiteral("            <div class=\"sorting\"");
            BeginWriteAttribute("style", " style=\"", 1610, "\"", 1636, 1);
#nullable restore
#line 54 "/Pages/Controls/Widget/Schedule_Data.cshtml"
WriteAttributeValue("", 1618, styles[r.Id], 1618, 18, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" >");
#nullable restore
#line 54 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                                                                Write(r.SourceQueryItem.Title);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n");
#nullable restore
#line 55 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                }

#line default
#line hidden
#nullable disable
            WriteLiteral("        <div class=\"course_progress\">Период</div>\r\n    </div>\r\n\r\n    <!-- ROWS -->\r\n");
#nullable restore
#line 62 "/Pages/Controls/Widget/Schedule_Data.cshtml"
             int j = 0;
            foreach (DataRow row in Model.Data.OrderBy(Model.SortingColumns()))
            {
                j++;
                DateTime lesson_end = Convert.ToDateTime(row["Расписание.Дата"]).Date.Add(TimeSpan.Parse(row["Расписание.Окончание"].ToString()));
                if (
                    lesson_end > DateTime.Now
                    && Convert.ToDateTime(row["Расписание.Дата"]).Date <= DateTime.Today.AddDays(7)
                    )
                {
                    bool inProgress = Convert.ToDateTime(row["Расписание.Дата"]).Date.Add(TimeSpan.Parse(row["Расписание.Окончание"].ToString())) >= DateTime.Now && Convert.ToDateTime(row["Расписание.Дата"]).Date.Add(TimeSpan.Parse(row["Расписание.Начало"].ToString())) <= DateTime.Now;  // Только начавшиеся занятия
                    int progress = 0;
                    string lesson_period = "";
                    try
                    {
                        DateTime start = Convert.ToDateTime(row["Расписание.Дата_начала_курса"]);
                        DateTime end = Convert.ToDateTime(row["Расписание.Дата_окончания_курса"]);
                        int percent = 100;
                        progress = Math.Max(percent * DateTime.Today.Subtract(start).Days / end.Subtract(start).Days, 0);
                        lesson_period = start.ToString("dd.MM") + "\u00A0-\u00A0" + end.ToString("dd.MM");

                    }
                    catch { }
                    
                    

#line default
#line hidden
#nullable disable
            WriteLiteral("        <div");
            BeginWriteAttribute("class", " class=\"", 2960, "\"", 3055, 4);
            WriteAttributeValue("", 2968, "page-table-row", 2968, 14, true);
            WriteAttributeValue(" ", 2982, "page-table-tbody", 2983, 17, true);
            WriteAttributeValue(" ", 2999, j % 2 == 0 ? "even" : "odd", 3000, 29, false);
            WriteAttributeValue(" ", 3029, inProgress ? "active" : "", 3030, 25, false);
            EndWriteAttribute();
            WriteLiteral(">\r\n");
#nullable restore
#line 95 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                         foreach (DashboardWidgetItem col in Columns)
                        {
                            object value = row[col.SourceQueryItem.Name];
                            string dataFormat = col.DataFormat;

#line default
#line hidden
#nullable disable
            WriteLiteral("<div data-sort=\"");
#nullable restore
#line 98 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                                       Write(value.ToSortable());

#line default
#line hidden
#nullable disable
            WriteLiteral("\"");
            BeginWriteAttribute("style", " style=\"", 3286, "\"", 3312, 1);
#nullable restore
#line 98 "/Pages/Controls/Widget/Schedule_Data.cshtml"
WriteAttributeValue("", 3294, styles[col.Id], 3294, 18, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"nowrap\">");
#nullable restore
#line 98 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                                                                                   Write(value.DataValueFormat(dataFormat));

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n");
#nullable restore
#line 99 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                        }

#line default
#line hidden
#nullable disable
            WriteLiteral("            <div class=\"course_progress\">\r\n");
#nullable restore
#line 101 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                         if (lesson_period!="")
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral("                    <span>");
#nullable restore
#line 103 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                             Write(lesson_period);

#line default
#line hidden
#nullable disable
            WriteLiteral("&nbsp;&nbsp;(");
#nullable restore
#line 103 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                                               Write(progress);

#line default
#line hidden
#nullable disable
            WriteLiteral("%)</span>\r\n");
#nullable restore
#line 104 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                             if (progress > 80)
                            {


#line default
#line hidden
#nullable disable
            WriteLiteral("                        ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "d103bbb8efbf6634616f4271e5faad5d2526ab0edbed95487e97afd777da0b4a14260", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
#nullable restore
#line 107 "/Pages/Controls/Widget/Schedule_Data.cshtml"
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (
                value: progress,
                trackColor: "#636b67",
                barColor: "#FFB840",
                fontColor: "#FFB840"
            );
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.SingleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 112 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                                                                                                                                      
                           
                            }
                            else
                            {
                            

#line default
#line hidden
#nullable disable
            WriteLiteral("                        ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "d103bbb8efbf6634616f4271e5faad5d2526ab0edbed95487e97afd777da0b4a16183", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
#nullable restore
#line 119 "/Pages/Controls/Widget/Schedule_Data.cshtml"
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (
                value: progress,
                trackColor: "#636b67",
                barColor: "rgba(152, 220, 143, 0.25)",
                fontColor: "#28a745"
            );
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.SingleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 124 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                                                                                                                                                                 
                            }

#line default
#line hidden
#nullable disable
#nullable restore
#line 126 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                            
                        }

#line default
#line hidden
#nullable disable
            WriteLiteral("            </div>\r\n        </div>\r\n");
#nullable restore
#line 130 "/Pages/Controls/Widget/Schedule_Data.cshtml"
                }
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n");
#nullable restore
#line 132 "/Pages/Controls/Widget/Schedule_Data.cshtml"
    }

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>");
        }
        #pragma warning restore 1998
#nullable restore
#line 6 "/Pages/Controls/Widget/Schedule_Data.cshtml"
      
            
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public SelmeTix.Data.AppDbContext context { get; private set; }

#line default
#line hidden
#nullable disable

        #pragma warning disable 1998
        #pragma warning restore 1998

        #region Razor Injects

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SelmeTix.WebClient.ViewModels.WidgetViewModel.WidgetItemViewModel> Html { get; private set; }
        #endregion
    }
}
#pragma warning restore 1591
