/*
 * Lists and deletes the rows of a directory grid picked by name from the query string. Both
 * handlers build the grid through DirectoryGridFactory from the context, the request and the
 * directory name, and return 404 when it gives null. OnGet then loads rows filtered by the search
 * text, and OnGetDelete passes the id to the grid before redirecting.
 */
using SelmeTix.Data;
using SelmeTix.WebAdmin.ViewModels.Directory;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace SelmeTix.WebAdmin.Pages.Directories
{
    /// <summary>
    /// The list of one DirectoryGridFactory grid, with search and delete.
    /// </summary>
    [Authorize]
    public class IndexModel : CommonPageModel
    {
        public IndexModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public DirectoryGrid Grid { get; set; }
        public string Search { get; set; }

        public IActionResult OnGet(string directory, string search)
        {
            Grid = DirectoryGridFactory.CreateGrid(_context, Request, directory);
            if (Grid == null)
                return NotFound();
            Search = search;
            Grid.LoadData(search);
            return Page();
        }

        public IActionResult OnGetDelete(string directory, Guid id)
        {
            var grid = DirectoryGridFactory.CreateGrid(_context, Request, directory);
            if (grid == null)
                return NotFound();
            grid.OnDeleteConfirmed(grid, id);
            // Only the directory is carried into the redirect, so the search filter is dropped
            // after a delete.
            return RedirectToPage(new { directory });
        }
    }
}
