using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.SourceModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.Common
{
    /// <summary>
    /// Base of the admin pages: the database context, a logger and the soft delete of the page's
    /// entity.
    /// </summary>
    public class CommonPageModel : PageModel
    {
        protected readonly AppDbContext _context;
        protected readonly ILogger<CommonPageModel> logger;

        public CommonPageModel(AppDbContext context, ILogger<CommonPageModel> logger)
        {
            _context = context;
            this.logger = logger;
        }

        /// <summary>
        /// The entity the page deletes; none by default.
        /// </summary>
        public virtual Task<BaseEditedEntity?> GetEntityAsync(Guid? id)
        {
            return Task.FromResult<BaseEditedEntity?>(null);
        }

        /// <summary>
        /// Marks the entity deleted (it goes to the recycle bin) and returns to the page.
        /// </summary>
        public virtual async Task<IActionResult> OnGetDeleteConfirmed(Guid? id)
        {
            var entity = await GetEntityAsync(id);
            if (entity == null)
                return NotFound();

            entity.IsDeleted = true;
            await _context.SaveChangesAsync();
            return RedirectToPage();
        }
    }

    /// <summary>
    /// Creates (no id) or edits one entity; the form posts its fields as "{type name}.{field}".
    /// </summary>
    public class CommonItemPageModel<T> : CommonPageModel where T : BaseEditedEntity, new()
    {
        public CommonItemPageModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public T Item { get; set; }

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            Item = await _context.Set<T>().FirstOrDefaultAsync(r => r.Id == id) ?? new T();
            return Page();
        }

        public async Task<IActionResult> OnPostAsync(Guid? id)
        {
            var item = await _context.Set<T>().FirstOrDefaultAsync(r => r.Id == id);
            if (item == null)
                _context.Add(item = new T());

            item.FillFromRequest(Request, typeof(T).Name + ".Id");
            await _context.SaveChangesAsync();
            return RedirectToPage(new { id = item.Id });
        }

        public override async Task<BaseEditedEntity?> GetEntityAsync(Guid? id)
        {
            return await _context.Set<T>().FirstOrDefaultAsync(r => r.Id == id);
        }
    }

    /// <summary>
    /// Page base that also finds sources by their connector's driver.
    /// </summary>
    public class CommonSourcePageModel : CommonPageModel
    {
        public CommonSourcePageModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        /// <summary>
        /// The live sources whose connector's driver has this name, e.g. "CSV".
        /// </summary>
        public List<Source> GetSourcesByType(string type)
        {
            return _context.Sources.Include(r => r.Connector)
                .Where(r => !r.IsDeleted && r.Connector != null)
                .AsEnumerable()
                .Where(r => r.Connector.Driver.ToString() == type)
                .ToList();
        }
    }
}
