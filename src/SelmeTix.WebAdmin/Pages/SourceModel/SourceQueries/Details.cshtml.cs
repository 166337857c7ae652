/*
 * Shows one source query with its attributes and runs the query engine against it for previews.
 * Most handlers first call LoadData, which fills SourceQuery with its Attrs and Source and fills
 * Measures with all non-deleted queries. The preview handlers clear the engine cache and render
 * partial views, turning any exception into the ErrorMessage partial. The other handlers edit the
 * attribute list: they toggle one column, clear all attributes, rebuild them from the engine's
 * scheme, or delete one attribute together with the widget items that point at it.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using SelmeTix.Engine;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.SourceModel.SourceQueries
{
    [Authorize]
    public class DetailsModel : CommonSourcePageModel
    {
        private readonly IQueryEngine _query;

        /// <summary>
        /// Filled just before the ErrorMessage partial is returned; otherwise it stays empty.
        /// </summary>
        public string ErrorMessage = "";

        public DetailsModel(AppDbContext context, 
            ILogger<CommonPageModel> logger, 
            IQueryEngine query) 
            : base(context, logger)
        {
            _query = query;
        }

        public SourceQuery SourceQuery { get; set; } = default!;
        /// <summary>
        /// All non-deleted queries, filled by LoadData; MeasureName looks names up in this list.
        /// </summary>
        public List<SourceQuery> Measures { get; set; }
        /// <summary>
        /// Set only by OnGetModelPreview: one row read with the database columns alone.
        /// </summary>
        public IAiDbDataSet? RawData { get; private set; }
        public IAiDbDataSet? PreviewData { get; private set; }
        /// <summary>
        /// Set only by Preview, and only after the data set was read without an exception.
        /// </summary>
        public AiDbTableSchemeMode SchemeMode { get; private set; }

        public async Task<IActionResult> OnGetAsync(Guid id)
        {
            var res = await LoadData(id);
            if (!res)
                return NotFound();
            return Page();
        }

        /// <summary>
        /// Here id is a SourceQueryAttr id. Widget items whose SourceQueryItemId equals it are
        /// removed in the same save as the attribute, and the page then reopens on the attribute's
        /// query.
        /// </summary>
        public async override Task<IActionResult> OnGetDeleteConfirmed(Guid? id)
        {
            var attr = await _context.SourceQueryAttrs
                                    .FirstOrDefaultAsync(r => r.Id == id);
            if (attr == null)
                return NotFound();

            var widgetItems = await _context.DashboardWidgetItems
                                        .Where(r => r.SourceQueryItemId == id).ToListAsync();
            _context.RemoveRange(widgetItems);
            _context.Remove(attr);

            await _context.SaveChangesAsync();
            return RedirectToPage(new { Id = attr.QueryId });
        }

        public async Task<IActionResult> OnGetDbPreview(Guid id)
        {
            return await Preview(id, AiDbTableSchemeMode.OnlyDbColumns);
        }

        public async Task<IActionResult> OnGetSchemePreview(Guid id)
        {
            return await Preview(id, AiDbTableSchemeMode.ColumnsFromQuery);
        }

        /// <summary>
        /// Shared by the database and scheme previews. The cache is cleared and FromCache is false
        /// so the engine does not answer from its cache, and at most 200 rows are read.
        /// </summary>
        public async Task<IActionResult> Preview(Guid id, AiDbTableSchemeMode schemeMode)
        {
            try
            {
                var res = await LoadData(id);
                // An unknown query gives 404 rather than the error partial.
                if (!res)
                    return NotFound();

                _query.ClearCache();
                PreviewData = _query.DataSet(id, new AiDbTableOptions
                {
                    SchemeMode = schemeMode,
                    FromCache = false,
                    MaxRow = 200
                });
                SchemeMode = schemeMode;
                return Partial("Controls/SourceQuery/DataPreview", this);
            }
            catch (Exception ex)
            {
                // Any exception thrown while loading or querying becomes the ErrorMessage partial
                // carrying ex.Message.
                ErrorMessage = ex.Message;
                return Partial("Controls/SourceQuery/ErrorMessage", this);
            }
        }

        /// <summary>
        /// Reads one row twice, once with only the database columns and once with the columns from
        /// the query, so both schemes of the same query reach the ModelPreview partial.
        /// </summary>
        public async Task<IActionResult> OnGetModelPreview(Guid id)
        {
            try
            {
                var res = await LoadData(id);
                if (!res)
                    return NotFound();

                _query.ClearCache();
                RawData = _query.DataSet(id, new AiDbTableOptions
                {
                    SchemeMode = AiDbTableSchemeMode.OnlyDbColumns,
                    FromCache = false,
                    MaxRow = 1
                });
                PreviewData = _query.DataSet(id, new AiDbTableOptions
                {
                    SchemeMode = AiDbTableSchemeMode.ColumnsFromQuery,
                    FromCache = false,
                    MaxRow = 1
                });
                return Partial("Controls/SourceQuery/ModelPreview", this);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return Partial("Controls/SourceQuery/ErrorMessage", this);
            }
        }

        /// <summary>
        /// A checked box marks the attribute with this name deleted, and an unchecked one restores
        /// it. An unchecked box with no such attribute adds a new one, while a checked box with no
        /// such attribute changes nothing. Names are matched over all attributes, deleted ones
        /// included.
        /// </summary>
        public async Task<IActionResult> OnPostToggleAttribute(Guid query, string columnname, bool isChecked)
        {
            var res = await LoadData(query);
            if (!res)
                return NotFound();

            var queryAttr = SourceQuery.Attrs
                                    .Where(r => r.Name == columnname)
                                    .FirstOrDefault();
            if (isChecked && queryAttr != null)
            {
                queryAttr.IsDeleted = true;
                _context.SaveChanges();
            }
            if (!isChecked && queryAttr != null)
            {
                queryAttr.IsDeleted = false;
                _context.SaveChanges();
            }    
            if (!isChecked && queryAttr == null)
            {
                // A new attribute takes the first free role: Data if no live attribute is Data,
                // else Geo if no live attribute is Geo, else Measure. With one live Data
                // attribute, the next new column becomes Geo and the one after that becomes
                // Measure.
                var attrType = AiDbColumnType.Measure;
                if (!SourceQuery.Attrs.Any(r => !r.IsDeleted && r.AttrType == AiDbColumnType.Data))
                    attrType = AiDbColumnType.Data;
                else if (!SourceQuery.Attrs.Any(r => !r.IsDeleted && r.AttrType == AiDbColumnType.Geo))
                    attrType = AiDbColumnType.Geo;
                SourceQuery.Attrs.Add(new SourceQueryAttr
                {
                    AttrType = attrType,
                    Name = columnname,
                    Title = columnname.Split(".").ToList().LastOrDefault(),
                    IsCalculated = false,
                    IsDeleted = false
                });
                _context.SaveChanges();
            }    

            // The same JSON reply is returned in every branch, including the one that changed
            // nothing.
            return new JsonResult("Ok");
        }

        /// <summary>
        /// Unlike the other handlers, an unknown id renders the error partial with the id instead
        /// of returning 404.
        /// </summary>
        public async Task<IActionResult> OnGetAttrsTab(Guid id)
        {
            var res = await LoadData(id);
            if (!res)
            {
                ErrorMessage = $"Query id={id} not found";
                return Partial("Controls/SourceQuery/ErrorMessage", this);
            }
            return Partial("Controls/SourceQuery/AttrsTab", this);
        }

        public async Task<IActionResult> OnGetClearAttrs(Guid id)
        {
            var res = await LoadData(id);
            if (!res)
                return NotFound();

            // Empties the loaded Attrs list, formula attributes included, before saving.
            SourceQuery.Attrs.RemoveAll(r => true);

            await _context.SaveChangesAsync();
            return RedirectToPage(new { Id = id });
        }

        /// <summary>
        /// Rebuilds the attributes from the engine's scheme for the given mode. Formula attributes
        /// are left as they are. Every other attribute is first marked deleted; those whose names
        /// appear in the scheme are then revived and overwritten, and names not yet present are
        /// added.
        /// </summary>
        public async Task<IActionResult> OnGetGenerateAttrs(Guid id, AiDbTableSchemeMode schemeMode)
        {
            var res = await LoadData(id);
            if (!res)
                return NotFound();

            // Unlike the previews, the cache is not cleared first and no row limit is set.
            PreviewData = _query.DataSet(id, new AiDbTableOptions
            {
                SchemeMode = schemeMode,
                FromCache = false
            });
            var nonFormulaAttrIds = SourceQuery.Attrs
                                .Where(r => r.AttrType != AiDbColumnType.Formula)
                                .Select(r => r.Id).ToList();

            SourceQuery.Attrs
                .Where(r => nonFormulaAttrIds.Contains(r.Id))
                .ToList().ForEach(r => r.IsDeleted = true);

            foreach (var column in PreviewData.Scheme)
            {
                // Names are matched against all attributes, so a formula attribute that shares a
                // column's name takes that column's type, title and flags.
                var queryAttr = SourceQuery.Attrs.FirstOrDefault(r => r.Name == column.Name);
                if (queryAttr == null)
                    SourceQuery.Attrs.Add(queryAttr = new SourceQueryAttr
                    {
                        Name = column.Name
                    });

                queryAttr.AttrType = column.ColumnType;
                queryAttr.Name = column.Name;
                queryAttr.Title = column.Title;
                queryAttr.IsCalculated = column.IsCalculated;
                queryAttr.IsDeleted = false;

            }
            // Attributes still marked deleted are the ones missing from the scheme. With Data
            // attributes A and B, formula F and scheme columns A and C: A is revived, C is added,
            // F is kept, and B is removed together with the widget items pointing at it, all in
            // one save.
            var deletedAttrIds = SourceQuery.Attrs.Where(r => r.IsDeleted).Select(r => r.Id).ToList();
            var widgetItems = await _context.DashboardWidgetItems
                                        .Where(r => r.SourceQueryItemId != null && deletedAttrIds.Contains(r.SourceQueryItemId ?? Guid.Empty)).ToListAsync();
            _context.DashboardWidgetItems.RemoveRange(widgetItems);
            SourceQuery.Attrs.RemoveAll(r => r.IsDeleted);

            await _context.SaveChangesAsync();
            return RedirectToPage($"", new { Id = SourceQuery.Id });
        }

        /// <summary>
        /// For a Measure this gives the name of the measure's query. For a Formula it gives the
        /// formula text when the type is Custom, or else the formula type's display name. Other
        /// types, or a null result, give an empty string.
        /// </summary>
        public string DetailedInfo(SourceQueryAttr attr)
        {
            switch (attr.AttrType)
            {
                case AiDbColumnType.Measure:
                    return MeasureName(attr.MeasureId);
                case AiDbColumnType.Formula:
                    return ((attr.FormulaType == AiDbFormula.Custom) ? attr.FormulaText : EnumHelper.DisplayName(attr.FormulaType)) ?? "";
                default:
                    return "";
            }
        }

        public string MeasureName(Guid? id)
        {
            // Gives an empty string when GuidHelper.IsNullOrEmpty holds for id or when no query in
            // Measures has it; Measures is filled only by LoadData.
            return !GuidHelper.IsNullOrEmpty(id) ? Measures.FirstOrDefault(r => r.Id == id)?.Name ?? "" : "";
        }


        /// <summary>
        /// Returns false for an unknown id and leaves SourceQuery and Measures untouched. Deleted
        /// queries are still found, and Measures includes this query when it is not deleted.
        /// </summary>
        private async Task<bool> LoadData(Guid id)
        {
            var query = await _context.SourceQueries
                .Include(r => r.Attrs)
                .Include(r => r.Source)
                .FirstOrDefaultAsync(m => m.Id == id);

            if (query == null)
                return false;
            
            SourceQuery = query;

            Measures = await _context.SourceQueries.Where(r => !r.IsDeleted).ToListAsync();

            return true;
        }
    }
}
