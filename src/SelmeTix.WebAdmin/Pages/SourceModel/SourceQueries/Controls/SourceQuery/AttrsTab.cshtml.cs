/*
 * Renders the attributes tab of a source query's details page as an HTML table, with one row per
 * attribute sorted by name, followed by buttons to add an attribute or clear all of them. Header
 * labels come from display metadata on the attribute type and from the shared localizer. The cells
 * of each row are wrapped in a link to the Attr page through WriteAttrLinkStart and
 * WriteAttrLinkEnd, which must be called in pairs around the cell content. Row links carry both
 * the attribute id and its query id, while the add and clear links carry only the query id. All
 * output is written synchronously, so the returned task is already complete.
 */
using SelmeTix.Data.Model.SourceModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Localization;
using System.Linq;
using System.Threading.Tasks;

[assembly: Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(SelmeTix.WebAdmin.Pages.SourceModel.SourceQueries.Controls.SourceQuery.AttrsTab), "mvc.1.0.view", "/Pages/SourceModel/SourceQueries/Controls/SourceQuery/AttrsTab.cshtml")]

namespace SelmeTix.WebAdmin.Pages.SourceModel.SourceQueries.Controls.SourceQuery
{
    public class AttrsTab : RazorPage<DetailsModel>
    {
        /// <summary>
        /// Supplies the translated header, button and confirmation texts, and is set by injection
        /// before ExecuteAsync runs.
        /// </summary>
        [RazorInject]
        public IStringLocalizer<SharedResource> _localizer { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IHtmlHelper<DetailsModel> Html { get; private set; }

        public AttrsTab()
        {
        }

        public override Task ExecuteAsync()
        {
            WriteLiteral("<table class=\"table\">\r\n    <thead>\r\n        <tr>\r\n            <th>\r\n                ");
            // DisplayNameFor reads metadata from the expression without evaluating Attrs[0], so
            // the header row still renders when the list is empty.
            Write(Html.DisplayNameFor(model => model.SourceQuery.Attrs[0].Name));
            WriteLiteral("\r\n            </th>\r\n            <th>\r\n                ");
            Write(Html.DisplayNameFor(model => model.SourceQuery.Attrs[0].Title));
            WriteLiteral("\r\n            </th>\r\n            <th>\r\n                ");
            Write(Html.DisplayNameFor(model => model.SourceQuery.Attrs[0].AttrType));
            WriteLiteral("\r\n            </th>\r\n            <th>\r\n                ");
            Write(Html.DisplayNameFor(model => model.SourceQuery.Attrs[0].IsCalculated));
            WriteLiteral("\r\n            </th>\r\n            <th>\r\n                ");
            Write(Html.DisplayNameFor(model => model.SourceQuery.Attrs[0].IsDeleted));
            WriteLiteral("\r\n            </th>\r\n            <th>\r\n                ");
            Write(_localizer["Detailed info"].Value);
            WriteLiteral("\r\n            </th>\r\n            <th></th>\r\n        </tr>\r\n    </thead>\r\n    <tbody>\r\n");

            // Requires SourceQuery and its Attrs to be set here. An empty list yields a table with
            // headers and an empty body.
            foreach (SourceQueryAttr item in Model.SourceQuery.Attrs.OrderBy(r => r.Name))
            {
                WriteLiteral("        <tr>\r\n            <td>\r\n                ");
                WriteAttrLinkStart(item);
                Write(Html.DisplayFor(modelItem => item.Name));
                WriteAttrLinkEnd();

                WriteLiteral("\r\n            </td>\r\n            <td>\r\n                ");
                WriteAttrLinkStart(item);
                Write(Html.DisplayFor(modelItem => item.Title));
                WriteAttrLinkEnd();

                WriteLiteral("\r\n            </td>\r\n            <td>\r\n                ");
                WriteAttrLinkStart(item);
                Write(Html.DisplayFor(modelItem => item.AttrType));
                // The data type is shown as muted text below the attribute type, inside the same
                // link.
                WriteLiteral("\r\n                    <div class=\"text-muted\">");
                Write(Html.DisplayFor(modelItem => item.DataType));
                WriteLiteral("</div>");
                WriteAttrLinkEnd();

                WriteLiteral("\r\n            </td>\r\n            <td>\r\n                ");
                WriteAttrLinkStart(item);
                Write(Html.DisplayFor(modelItem => item.IsCalculated));
                WriteAttrLinkEnd();

                WriteLiteral("\r\n            </td>\r\n            <td>\r\n                ");
                WriteAttrLinkStart(item);
                Write(Html.DisplayFor(modelItem => item.IsDeleted));
                WriteAttrLinkEnd();

                WriteLiteral("\r\n            </td>\r\n            <td>\r\n                ");
                // Write HTML-encodes a plain string result, while an IHtmlContent result is
                // written as markup.
                Write(Model.DetailedInfo(item));

                WriteLiteral("\r\n            </td>\r\n            <td>\r\n                ");
                WriteLiteral("<a href=\"");
                // Points to the same Attr page and route values as the cell links, so the edit
                // icon and the cells open the same form.
                Write(Url.Page("./Attr", new { id = item.Id, queryid = item.QueryId }));
                WriteLiteral("\"><img src=\"");
                Write(Url.Content("~/images/edit.svg"));
                WriteLiteral("\" /></a>");

                WriteLiteral("\r\n                ");
                WriteLiteral("<a class=\"delete-confirm\" href=\"");
                // A null page name targets the current page, and its DeleteConfirmed handler
                // receives only the attribute id.
                Write(Url.Page(null, "DeleteConfirmed", new { id = item.Id }));
                WriteLiteral("\"><img src=\"");
                Write(Url.Content("~/images/delete.svg"));
                WriteLiteral("\" /></a>");
                WriteLiteral("\r\n            </td>\r\n        </tr>\r\n");
            }

            WriteLiteral("    </tbody>\r\n</table>\r\n<div class=\"d-flex\">\r\n    ");
            WriteLiteral("<a href=\"");
            // With no id, the Attr page is opened for a new attribute. If SourceQuery is null,
            // queryid becomes null and is left out of the route.
            Write(Url.Page("./Attr", new { queryid = Model.SourceQuery?.Id }));
            WriteLiteral("\" class=\"btn btn-primary\">");
            Write(_localizer["Add attribute"].Value);
            WriteLiteral("</a>");

            WriteLiteral("\r\n    ");
            WriteLiteral("<a href=\"");
            // Calls the ClearAttrs handler on the current page with the query id. The
            // data-question attribute holds the localized confirmation text for the popup-confirm
            // link.
            Write(Url.Page(null, "ClearAttrs", new { id = Model.SourceQuery?.Id }));
            WriteLiteral("\" class=\"ms-auto btn btn-outline-danger popup-confirm\" data-question=\"");
            Write(_localizer["Are you sure you want to permanently delete all items?"].Value);
            WriteLiteral("\">\r\n        ");
            Write(_localizer["Clear attributes"].Value);
            WriteLiteral("\r\n    </a>");
            WriteLiteral("\r\n</div>\r\n");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens an anchor to the attribute's Attr page. Each call must be followed by
        /// WriteAttrLinkEnd, or the row markup is left unbalanced.
        /// </summary>
        private void WriteAttrLinkStart(SourceQueryAttr item)
        {
            WriteLiteral("<a href=\"");
            Write(Url.Page("./Attr", new { id = item.Id, queryid = item.QueryId }));
            WriteLiteral("\">\r\n                    ");
        }

        /// <summary>
        /// Closes the anchor opened by WriteAttrLinkStart.
        /// </summary>
        private void WriteAttrLinkEnd()
        {
            WriteLiteral("\r\n                </a>");
        }
    }

}
