[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(SelmeTix.WebClient.Pages.Controls.Widget.Pages_Controls_Widget_Text), @"mvc.1.0.view", @"/Pages/Controls/Widget/Text.cshtml")]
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
#line 1 "/Pages/Controls/Widget/Text.cshtml"
using SelmeTix.Data;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Pages/Controls/Widget/Text.cshtml"
using SelmeTix.Data.Model;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Pages/Controls/Widget/Text.cshtml"
using SelmeTix.Data.Model.DashboardModel;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Pages/Controls/Widget/Text.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Pages/Controls/Widget/Text.cshtml"
using SelmeTix.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Pages/Controls/Widget/Text.cshtml"
using SelmeTix.Database.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Pages/Controls/Widget/Text.cshtml"
using System.Data

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 8 "/Pages/Controls/Widget/Text.cshtml"
using Ralvelor.ServiceKit.Helpers

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 9 "/Pages/Controls/Widget/Text.cshtml"
using System.Data.Common

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 10 "/Pages/Controls/Widget/Text.cshtml"
using Microsoft.EntityFrameworkCore

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 11 "/Pages/Controls/Widget/Text.cshtml"
using System.Linq.Expressions

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 12 "/Pages/Controls/Widget/Text.cshtml"
using System.Linq.Dynamic.Core

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 13 "/Pages/Controls/Widget/Text.cshtml"
using SelmeTix.Database.Model

#line default
#line hidden
#nullable disable
;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"4659ae1d885fd02d8d4d4789a5f62278b7e377aebb434bf625cddee3a45ef0de", @"/Pages/Controls/Widget/Text.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"315eec79e883a3858f0d1dc6919dfd45446ef8963e2764310811bf9da7b3b49a", @"/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Controls/Widget/Text.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Controls_Widget_Text : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SelmeTix.Data.Model.DashboardModel.DashboardWidget>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<div class=\"d-none\">\r\n    <div");
            BeginWriteAttribute("style", " style=\"", 104, "\"", 124, 1);
#nullable restore
#line 16 "/Pages/Controls/Widget/Text.cshtml"
WriteAttributeValue("", 112, Model.Style, 112, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("class", " class=\"", 125, "\"", 162, 2);
            WriteAttributeValue("", 133, "widget-text-data", 133, 16, true);
#nullable restore
#line 16 "/Pages/Controls/Widget/Text.cshtml"
WriteAttributeValue(" ", 149, Model.Theme, 150, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\r\n        ");
#nullable restore
#line 17 "/Pages/Controls/Widget/Text.cshtml"
   Write(Model.Title);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n    </div>\r\n</div>");
        }
        #pragma warning restore 1998
        #pragma warning disable 1998
        #pragma warning restore 1998

        #region Razor Injects

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SelmeTix.Data.Model.DashboardModel.DashboardWidget> Html { get; private set; }
        #endregion
    }
}
#pragma warning restore 1591
