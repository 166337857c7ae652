/*
 * Creates or edits one source connector. OnGetAsync shows the stored connector, or a blank one
 * when the id is missing or unknown. OnPostAsync looks up the same id again, adds a new connector
 * when none matches, copies the posted fields onto it and saves, then returns to the DbConnectors
 * directory list.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.SourceModel.SourceConnectors
{
    /// <summary>
    /// Every field of a connector, including the file ones (Path, CodePage, Separator) and the
    /// password that the connections grid leaves out.
    /// </summary>
    [Authorize]
    public class ItemModel : CommonPageModel
    {
        public ItemModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public SourceConnector SourceConnector { get; set; }

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            SourceConnector = await _context.SourceConnectors.FirstOrDefaultAsync(r => r.Id == id) ?? new SourceConnector();
            return Page();
        }

        public async Task<IActionResult> OnPostAsync(Guid? id)
        {
            var item = await _context.SourceConnectors.FirstOrDefaultAsync(r => r.Id == id);
            if (item == null)
                _context.Add(item = new SourceConnector());

            // Posted values are read straight from Request through the helper; the SourceConnector
            // property has no BindProperty, so it is not filled on a post.
            item.FillFromRequest(Request, "SourceConnector.Id");
            await _context.SaveChangesAsync();
            return Redirect("/Directories/Index?directory=DbConnectors");
        }

        /// <summary>
        /// Deleted connectors are found too; returns null when no connector has this id.
        /// </summary>
        public override async Task<BaseEditedEntity?> GetEntityAsync(Guid? id)
        {
            return await _context.SourceConnectors.FirstOrDefaultAsync(r => r.Id == id);
        }
    }
}
