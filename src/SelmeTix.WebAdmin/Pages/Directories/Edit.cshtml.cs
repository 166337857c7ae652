/*
 * Creates or edits one entry of a directory named in the route. Both handlers rebuild the grid
 * from DirectoryGridFactory, and an unknown directory returns 404. GET loads the entry when an id
 * is given. POST creates the entry when there is no id and updates it otherwise, then returns to
 * the directory's Index page.
 */
using SelmeTix.Data;
using SelmeTix.WebAdmin.ViewModels.Directory;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace SelmeTix.WebAdmin.Pages.Directories
{
    /// <summary>
    /// Creates (no id) or edits one entry of a DirectoryGridFactory grid.
    /// </summary>
    [Authorize]
    public class EditModel : CommonPageModel
    {
        public EditModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public DirectoryGrid Grid { get; set; }
        public Guid? Id { get; set; }
        public object Entry { get; set; }

        public IActionResult OnGet(string directory, Guid? id)
        {
            Grid = DirectoryGridFactory.CreateGrid(_context, Request, directory);
            if (Grid == null)
                return NotFound();
            Id = id;
            if (id != null)
            {
                // A missing entry returns 404 rather than an empty form.
                Entry = Grid.OnReadEntry(Grid, id.Value);
                if (Entry == null)
                    return NotFound();
            }
            return Page();
        }

        public IActionResult OnPost(string directory, Guid? id)
        {
            var grid = DirectoryGridFactory.CreateGrid(_context, Request, directory);
            if (grid == null)
                return NotFound();
            if (id == null)
                grid.OnCreate(grid);
            else
                grid.OnUpdate(grid, id.Value);
            return RedirectToPage("./Index", new { directory });
        }

        /// <summary>
        /// Reads the column's value from the loaded entry by property name. It gives null while
        /// creating, or when no property matches.
        /// </summary>
        public object Value(DirectoryColumn column) => Entry == null ? null : Ralvelor.ServiceKit.Helpers.PropertyHelper.GetPropertyValue(Entry, column.Name);
    }
}
