[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(SelmeTix.WebClient.Pages.Controls.Widget.Pages_Controls_Widget_Value_Data), @"mvc.1.0.view", @"/Pages/Controls/Widget/Value_Data.cshtml")]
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
#line 1 "/Pages/Controls/Widget/Value_Data.cshtml"
using SelmeTix.Data;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Pages/Controls/Widget/Value_Data.cshtml"
using SelmeTix.Data.Model;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Pages/Controls/Widget/Value_Data.cshtml"
using SelmeTix.Data.Model.DashboardModel;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Pages/Controls/Widget/Value_Data.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Pages/Controls/Widget/Value_Data.cshtml"
using SelmeTix.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Pages/Controls/Widget/Value_Data.cshtml"
using SelmeTix.Database.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Pages/Controls/Widget/Value_Data.cshtml"
using System.Data

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 8 "/Pages/Controls/Widget/Value_Data.cshtml"
using Ralvelor.ServiceKit.Helpers

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 9 "/Pages/Controls/Widget/Value_Data.cshtml"
using System.Data.Common

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 10 "/Pages/Controls/Widget/Value_Data.cshtml"
using Microsoft.EntityFrameworkCore

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 11 "/Pages/Controls/Widget/Value_Data.cshtml"
using System.Linq.Expressions

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 12 "/Pages/Controls/Widget/Value_Data.cshtml"
using System.Linq.Dynamic.Core

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 13 "/Pages/Controls/Widget/Value_Data.cshtml"
using SelmeTix.Database.Model

#line default
#line hidden
#nullable disable
;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"cf1060b4755b209d0f99debc6e59877dc825f393a74e4f4f2da063e5313f0a61", @"/Pages/Controls/Widget/Value_Data.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"315eec79e883a3858f0d1dc6919dfd45446ef8963e2764310811bf9da7b3b49a", @"/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Controls/Widget/Value_Data.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Controls_Widget_Value_Data : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SelmeTix.WebClient.ViewModels.WidgetViewModel.WidgetItemViewModel>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 16 "/Pages/Controls/Widget/Value_Data.cshtml"
  
    string mask = "{0:N0}";

    double Total = 0;


#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
#line 23 "/Pages/Controls/Widget/Value_Data.cshtml"
     if (!Model.Data.IsNullOrEmpty() && Model.Columns.FirstOrDefault() != null)
    {
        AiDbColumn column = Model.Columns.FirstOrDefault();
        switch (column.AggrFunction)
        {
            case AiDbColumnAggrFunction.Count:
                Total = Model.Data.Count(r => r[column.Name] != null && r[column.Name] != DBNull.Value);
                break;
            case AiDbColumnAggrFunction.Uniques:
            case AiDbColumnAggrFunction.Avg:
            case AiDbColumnAggrFunction.Min:
            case AiDbColumnAggrFunction.Max:
                Total = Model.AggregateColumn(Model.Items.First());
                break;
            case AiDbColumnAggrFunction.Sum:
            default:
                Total = AiDbDataSetHelper.Sum(Model.Data, r => r.AsDouble(column.Name));
                break;
        }

        mask = (Model.Widget.Items.FirstOrDefault()?.DataFormat ?? "").IfNull(mask);
    }

#line default
#line hidden
#nullable disable
            WriteLiteral("<span>");
#nullable restore
#line 45 "/Pages/Controls/Widget/Value_Data.cshtml"
Write(string.Format(mask, Total));

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>");
        }
        #pragma warning restore 1998
#nullable restore
#line 6 "/Pages/Controls/Widget/Value_Data.cshtml"
      
            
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
