[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(SelmeTix.WebClient.Pages.Controls.Widget.Pages_Controls_Widget_Speedometer), @"mvc.1.0.view", @"/Pages/Controls/Widget/Speedometer.cshtml")]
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
#line 1 "/Pages/Controls/Widget/Speedometer.cshtml"
using SelmeTix.Data;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Pages/Controls/Widget/Speedometer.cshtml"
using SelmeTix.Data.Model;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Pages/Controls/Widget/Speedometer.cshtml"
using SelmeTix.Data.Model.DashboardModel;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Pages/Controls/Widget/Speedometer.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Pages/Controls/Widget/Speedometer.cshtml"
using SelmeTix.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Pages/Controls/Widget/Speedometer.cshtml"
using SelmeTix.Database.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Pages/Controls/Widget/Speedometer.cshtml"
using System.Data

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 8 "/Pages/Controls/Widget/Speedometer.cshtml"
using Ralvelor.ServiceKit.Helpers

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 9 "/Pages/Controls/Widget/Speedometer.cshtml"
using System.Data.Common

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 10 "/Pages/Controls/Widget/Speedometer.cshtml"
using Microsoft.EntityFrameworkCore

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 11 "/Pages/Controls/Widget/Speedometer.cshtml"
using System.Linq.Expressions

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 12 "/Pages/Controls/Widget/Speedometer.cshtml"
using System.Linq.Dynamic.Core

#line default
#line hidden
#nullable disable
;
#nullable restore
#line 13 "/Pages/Controls/Widget/Speedometer.cshtml"
using SelmeTix.Database.Model

#line default
#line hidden
#nullable disable
;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"ef4fa8d971d0d2c2863761cd64736c58067423902e4afb01a42723b743a4d576", @"/Pages/Controls/Widget/Speedometer.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"315eec79e883a3858f0d1dc6919dfd45446ef8963e2764310811bf9da7b3b49a", @"/Pages/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Controls/Widget/Speedometer.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Controls_Widget_Speedometer : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SelmeTix.Data.Model.DashboardModel.DashboardWidget>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 16 "/Pages/Controls/Widget/Speedometer.cshtml"
 
    string id = $"{Model.Id}";

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n<div");
            BeginWriteAttribute("id", " id=\"", 180, "\"", 196, 2);
#nullable restore
#line 20 "/Pages/Controls/Widget/Speedometer.cshtml"
WriteAttributeValue("", 185, id, 185, 3, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 188, "-content", 188, 8, true);
            EndWriteAttribute();
            BeginWriteAttribute("class", " class=\"", 197, "\"", 232, 3);
#nullable restore
#line 20 "/Pages/Controls/Widget/Speedometer.cshtml"
WriteAttributeValue("", 205, Model.Theme, 205, 12, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue(" ", 217, "speedometer", 218, 12, true);
#nullable restore
#line 20 "/Pages/Controls/Widget/Speedometer.cshtml"
WriteAttributeValue("   ", 229, "", 232, 3, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\r\n    <div");
            BeginWriteAttribute("id", " id=\"", 244, "\"", 260, 2);
#nullable restore
#line 21 "/Pages/Controls/Widget/Speedometer.cshtml"
WriteAttributeValue("", 249, id, 249, 5, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 254, "-chart", 254, 6, true);
            EndWriteAttribute();
            WriteLiteral(" style=\"min-height: 350px;\"></div>\r\n    <script>\r\n        document.dashboardManager.chart[\'");
#nullable restore
#line 23 "/Pages/Controls/Widget/Speedometer.cshtml"
                                    Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\'] = null;\r\n        \r\n        //console.log(\'speedometer\');\r\n\r\n        document.dashboardManager.log(\'speedometer\');\r\n        document.getElementById(\"");
#nullable restore
#line 27 "/Pages/Controls/Widget/Speedometer.cshtml"
                            Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\").addEventListener(ABI_EVENT_INIT, function (e) {\r\n            document.dashboardManager.log(\'speedometer-init ");
#nullable restore
#line 28 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                        Write(Model.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("\', \'");
#nullable restore
#line 28 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                   Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\');\r\n\r\n            let settings = ");
#nullable restore
#line 30 "/Pages/Controls/Widget/Speedometer.cshtml"
                      Write(!string.IsNullOrEmpty(Model.Properties) ? SerializeProperties(Model.Properties) : "{}");

#line default
#line hidden
#nullable disable
            WriteLiteral(";\r\n            let options = { ...echarts_speedometer_options, ...settings };\r\n\r\n            //console.log(\'speedometer-options\', options);\r\n\r\n            document.dashboardManager.chart[\'");
#nullable restore
#line 34 "/Pages/Controls/Widget/Speedometer.cshtml"
                                        Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\'] = echarts.init(document.getElementById(\'");
#nullable restore
#line 34 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                          Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("-chart\'));\r\n            document.dashboardManager.chart[\'");
#nullable restore
#line 35 "/Pages/Controls/Widget/Speedometer.cshtml"
                                        Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\'].setOption(options);\r\n        });\r\n\r\n        document.getElementById(\"");
#nullable restore
#line 38 "/Pages/Controls/Widget/Speedometer.cshtml"
                            Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\").addEventListener(ABI_EVENT_REFRESH, function (e) {\r\n            document.dashboardManager.log(\'speedometer-refresh ");
#nullable restore
#line 39 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                            Write(Model.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("\', \'");
#nullable restore
#line 39 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                       Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\');\r\n\r\n            var params = { \"filter\": document.dashboardManager.getFilterStringify(\'");
#nullable restore
#line 41 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                                Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\') };\r\n            $.post(\'/Ajax/Index?handler=Data&id=");
#nullable restore
#line 42 "/Pages/Controls/Widget/Speedometer.cshtml"
                                          Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"', params)
                .done(function (data) {
                    document.dashboardManager.log('speedometer-response ");
#nullable restore
#line 44 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                 Write(Model.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("\', data);\r\n                    document.dashboardManager.spinner(\'");
#nullable restore
#line 45 "/Pages/Controls/Widget/Speedometer.cshtml"
                                              Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"', 'hide');

                    if (data && (!data.max || data.max == 0))
                        data.max = data.value;
                    let value = 0;
                    if (data && data.max - data.min > 0)
                        value = (data.value - data.min) / (data.max - data.min);

                    if (data) {
                        options = {
                            series: [
                                {
                                    data: [
                                        {
                                            value: data.value
                                        }
                                    ]
                                }
                            ]
                        };
                        document.dashboardManager.chart['");
#nullable restore
#line 70 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                     Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"'].setOption(options);
                    }
                })
                .fail(function (response) {
                    document.dashboardManager.log('speedometer-error ");
#nullable restore
#line 74 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                Write(Model.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("\', response);\r\n                    document.dashboardManager.spinner(\'");
#nullable restore
#line 75 "/Pages/Controls/Widget/Speedometer.cshtml"
                                              Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"', 'hide');

                    
                });
        });

        window.addEventListener('resize', function () {
            if (document.dashboardManager.chart['");
#nullable restore
#line 81 "/Pages/Controls/Widget/Speedometer.cshtml"
                                            Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\'] != null && document.dashboardManager.chart[\'");
#nullable restore
#line 81 "/Pages/Controls/Widget/Speedometer.cshtml"
                                                                                Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\'] != undefined) {\r\n                document.dashboardManager.chart[\'");
#nullable restore
#line 82 "/Pages/Controls/Widget/Speedometer.cshtml"
                                            Write(id);

#line default
#line hidden
#nullable disable
            WriteLiteral("\'].resize();\r\n            }\r\n        });\r\n    </script>\r\n</div>\r\n");
        }
        #pragma warning restore 1998
        #pragma warning disable 1998
        #pragma warning restore 1998

        private object SerializeProperties(string properties)
        {
            var documentOptions = new global::System.Text.Json.JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = global::System.Text.Json.JsonCommentHandling.Skip
            };
            using var document = global::System.Text.Json.JsonDocument.Parse(properties, documentOptions);
            return Json.Serialize(document.RootElement);
        }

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
