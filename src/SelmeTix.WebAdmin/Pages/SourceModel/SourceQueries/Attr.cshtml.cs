/*
 * Creates or edits one attribute of a source query. GET loads the attribute by id, or starts a new
 * one bound to queryid, and returns 404 when neither gives a query. It also loads the other live
 * attributes and the live queries for the form's selection lists. POST loads or adds the
 * attribute, copies the form fields and returns to the query's Details page.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.SourceModel.SourceQueries
{
    /// <summary>
    /// Creates (no id) or edits one attribute of a query.
    /// </summary>
    [Authorize]
    public class AttrModel : CommonPageModel
    {
        public AttrModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public SourceQueryAttr SourceQueryAttr { get; set; }
        public List<SourceQueryAttr> Attrs { get; set; } = new();
        public List<SourceQuery> Measures { get; set; } = new();

        public async Task<IActionResult> OnGetAsync(Guid? id, Guid? queryid)
        {
            SourceQueryAttr = await _context.SourceQueryAttrs.FirstOrDefaultAsync(r => r.Id == id) ?? new SourceQueryAttr { QueryId = queryid };
            // Reached when the id matches nothing and no queryid was passed.
            if (SourceQueryAttr.QueryId == null)
                return NotFound();

            // Excludes the attribute being edited, so it cannot be chosen as related to itself.
            Attrs = await _context.SourceQueryAttrs.Include(r => r.Query).Where(r => !r.IsDeleted && r.Id != SourceQueryAttr.Id).OrderBy(r => r.Name).ToListAsync();
            Measures = await _context.SourceQueries.Where(r => !r.IsDeleted).OrderBy(r => r.Name).ToListAsync();
            return Page();
        }

        public async Task<IActionResult> OnPostAsync(Guid? id, Guid? queryid)
        {
            var attr = await _context.SourceQueryAttrs.FirstOrDefaultAsync(r => r.Id == id);
            // An unknown or missing id creates a new attribute rather than failing.
            if (attr == null)
                _context.Add(attr = new SourceQueryAttr { QueryId = queryid });

            // Id and QueryId are excluded, so posted fields cannot move the attribute to another
            // key or query.
            attr.FillFromRequest(Request, "SourceQueryAttr.Id", "SourceQueryAttr.QueryId");
            await _context.SaveChangesAsync();
            return RedirectToPage("./Details", new { id = attr.QueryId });
        }
    }
}
