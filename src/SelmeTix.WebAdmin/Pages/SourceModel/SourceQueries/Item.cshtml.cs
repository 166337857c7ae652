/*
 * Razor page for showing and editing one SourceQuery record. GET loads the record by id, or
 * supplies a blank one. POST looks the record up again by the posted Id, creates and tracks a new
 * one when none matches, copies request values onto it, saves, and redirects to Details.
 * SourcesIDs gives the page a comma-joined id list of sources of one type, taken from the base
 * class lookup.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.SourceModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SelmeTix.Engine;

using SelmeTix.WebAdmin.Pages.Common;

namespace SelmeTix.WebAdmin.Pages.SourceModel.SourceQueries
{
    [Authorize]
    public class ItemModel : CommonSourcePageModel
    {
        public ItemModel(AppDbContext context,
            ILogger<CommonPageModel> logger)
            : base(context, logger)
        {
        }

        [BindProperty] public SourceQuery SourceQuery { get; set; }

        
        

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            if (_context.SourceQueries == null)
            {
                return NotFound();
            }

            var query = await _context.SourceQueries
                .FirstOrDefaultAsync(m => m.Id == id);


            // A missing or unknown id gives an empty entity instead of NotFound, so the same page
            // serves both create and edit.
            SourceQuery = query ?? new SourceQuery();

            return Page();
        }


        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }

            
            var query = await _context.SourceQueries.FirstOrDefaultAsync(m => m.Id == SourceQuery.Id);

            if (query == null)
            {
                // The assignment inside Add makes the new entity both tracked by the context and
                // filled by the lines below.
                _context.Add(query = new SourceQuery());
            }


            query.FillFromRequest(Request, "SourceQuery.Id");

            await _context.SaveChangesAsync();

            // The id is read after saving, so the redirect follows the id the saved entity
            // actually holds.
            return RedirectToPage("./Details", new { id = query.Id });
        }


        /// <summary>
        /// Sources with ids A, B and C give "A,B,C". No matching sources give an empty string.
        /// </summary>
        public string SourcesIDs(string type)
        {
            return string.Join(",", GetSourcesByType(type).Select(r => r.Id));
        }
    }
}
