/*
 * Describes an editable admin list over one entity set and runs its listing, search, create,
 * update and delete. DirectoryGridFactory picks a setup by name, declares the columns through
 * chained Add calls, and sets Query for listing and callbacks that read an entry by Id and create
 * one. LoadData walks Query and copies the Id and each column's property into Data rows, keeping
 * rows where any value contains the search text. BindForm copies posted form fields named after
 * the columns onto an entity. The default update and delete callbacks set in the constructor both
 * need OnReadEntry and save through the shared Context.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model;
using SelmeTix.Data.Model.Common;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;
using System.Linq.Expressions;
using System.Reflection;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;

namespace SelmeTix.WebAdmin.ViewModels.Directory
{
    public class DirectoryGrid
    {
        /// <summary>
        /// Each callback gets the grid itself, so it can reach Context, Request and Columns; Id is
        /// the entry's Guid key.
        /// </summary>
        public delegate void EntryCreateAction(DirectoryGrid grid);
        public delegate void EntryUpdateAction(DirectoryGrid grid, Guid Id);
        public delegate void EntryDeleteAction(DirectoryGrid grid, Guid Id);
        public delegate object? EntryReadAction(DirectoryGrid grid, Guid Id);
        public readonly AppDbContext Context;
        public readonly HttpRequest Request;
        public string Name { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Property read into every Data row under this key, apart from Columns; a column with the
        /// same name would overwrite it in the row dictionary.
        /// </summary>
        public string ColumnId { get; set; } = "Id";
        public EntryCreateAction OnCreate { get; set; }
        public EntryUpdateAction OnUpdate { get; set; }
        public EntryDeleteAction OnDeleteConfirmed { get; set; }
        public EntryReadAction OnReadEntry { get; set; }
        /// <summary>
        /// Non-generic query whose items are read by property name; LoadData enumerates it, which
        /// runs it against the database.
        /// </summary>
        public IQueryable Query { get; set; }
        /// <summary>
        /// LoadData only appends to this list and never clears it.
        /// </summary>
        public List<Dictionary<string, object?>> Data = new List<Dictionary<string, object?>> { };
        public List<DirectoryColumn> Columns { get; set; } = new List<DirectoryColumn> { };
        
        public DirectoryGrid(AppDbContext context, HttpRequest request)
        {
            Context = context;
            Request = request;

            // Default delete: an entity deriving from BaseEditedEntity is soft-deleted by setting
            // IsDeleted, which the factory queries filter out with !r.IsDeleted; any other entity
            // is removed. If OnReadEntry is unset or returns null, nothing is changed or saved.
            OnDeleteConfirmed = new EntryDeleteAction((DirectoryGrid grid, Guid id) =>
            {
                if (grid.OnReadEntry != null)
                {
                    var entry = grid.OnReadEntry(grid, id);
                    if (entry != null)
                    {
                        if (entry is BaseEditedEntity)
                            (entry as BaseEditedEntity).IsDeleted = true;
                        else
                            grid.Context.Remove(entry);
                        grid.Context.SaveChanges();
                    }
                }
            });

            // Default update reloads the entry, overwrites it from the posted form through
            // BindForm and saves; an unknown Id does nothing.
            OnUpdate = new EntryUpdateAction((DirectoryGrid grid, Guid id) =>
            {
                if (grid.OnReadEntry != null)
                {
                    var entry = grid.OnReadEntry(grid, id);
                    if (entry != null)
                    {
                        grid.BindForm(entry);
                        grid.Context.SaveChanges();
                    }
                }
            });


        }

        /// <summary>
        /// The select query is used twice: as the option source in ColumnSelectList and as the
        /// lookup in BindForm that turns a posted Guid back into an entity.
        /// </summary>
        internal DirectoryGrid AddDictionary(string name, string title, IQueryable<IDictionaryEntity> select)
        {
            Columns.Add(new DirectoryColumn(this) { Name = name, Title = title, ColumnType = DirectoryColumnType.Dictionary, ColumnFlags = DirectoryColumnFlags.Default, DictionarySelect = select });
            return this;
        }

        /// <summary>
        /// The role and its user ids are fetched at once (FirstOrDefault, ToList), while the Users
        /// query stays deferred and is run each time the options are listed.
        /// </summary>
        internal DirectoryGrid AddUserByRole(string name, string title, string roleName)
        {
            var roleId = Context.Roles.FirstOrDefault(r => r.Name == roleName)?.Id;
            var userIds = Context.UserRoles.Where(r => r.RoleId == roleId).Select(r => r.UserId).ToList();
            var select = Context.Users.Where(r => userIds.Contains(r.Id));

            Columns.Add(new DirectoryColumn(this) { Name = name, Title = title, ColumnType = DirectoryColumnType.User, ColumnFlags = DirectoryColumnFlags.Default, DictionaryUsers = select });
            return this;
        }

        /// <summary>
        /// Shorter overloads default to a String column with Default flags; every overload returns
        /// the grid so calls can be chained.
        /// </summary>
        public DirectoryGrid AddColumn(string name, string title)
        {
            return AddColumn(name, title, DirectoryColumnType.String, DirectoryColumnFlags.Default);
        }

        public DirectoryGrid AddColumn(string name, string title, DirectoryColumnType columnType)
        {
            return AddColumn(name, title, columnType, DirectoryColumnFlags.Default);
        }

        public DirectoryGrid AddColumn(string name, string title, DirectoryColumnType columnType, DirectoryColumnFlags columnFlags)
        {
            Columns.Add(new DirectoryColumn(this) { Name = name, Title = title, ColumnType = columnType, ColumnFlags = columnFlags });
            return this;
        }

        public DirectoryGrid AddColumnEnum(string name, string title, Type type, DirectoryColumnFlags columnFlags)
        {
            Columns.Add(new DirectoryColumn(this) { Name = name, Title = title, ColumnType = DirectoryColumnType.Enum, EnumType = type, ColumnFlags = columnFlags });
            return this;
        }

        /// <summary>
        /// Dropdown options per column type: Dictionary shows Name, User shows FullName, both keyed
        /// by Id; Enum uses the numeric value as a string. Any other type yields null, meaning the
        /// column has no option list.
        /// </summary>
        public SelectList? ColumnSelectList(DirectoryColumn column)
        {
            switch (column.ColumnType)
            {
                case DirectoryColumnType.Dictionary:
                    return new SelectList(column.DictionarySelect, "Id", "Name");
                case DirectoryColumnType.User:
                    return new SelectList(column.DictionaryUsers, "Id", "FullName");
                case DirectoryColumnType.Enum:
                    return new SelectList(EnumSelectList(column), "Value", "Text");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same lists with a preselected value, which must match the option values.
        /// </summary>
        public SelectList? ColumnSelectList(DirectoryColumn column, object? selectedValue)
        {
            switch (column.ColumnType)
            {
                case DirectoryColumnType.Dictionary:
                    // An entity passed as the current value is reduced to its Id so it can match
                    // an option's Id.
                    if (selectedValue is IDictionaryEntity)
                        selectedValue = (selectedValue as IDictionaryEntity)?.Id;
                    return new SelectList(column.DictionarySelect, "Id", "Name", selectedValue);
                case DirectoryColumnType.User:
                    return new SelectList(column.DictionaryUsers, "Id", "FullName", selectedValue);
                case DirectoryColumnType.Enum:
                    // Enum values are compared as int strings, e.g. a member with value 2 selects
                    // the option "2"; a null value becomes 0 through Convert.ToInt32.
                    return new SelectList(EnumSelectList(column), "Value", "Text", Convert.ToInt32(selectedValue).ToString());
                default:
                    return null;
            }
        }

        /// <summary>
        /// One item per enum member, with the number as Value; Convert.ToInt32 throws for an enum
        /// value outside the int range.
        /// </summary>
        private List<SelectListItem> EnumSelectList(DirectoryColumn column)
        {
            List<SelectListItem> lst = new List<SelectListItem>();
            foreach (var item in Enum.GetValues(column.EnumType))
            {
                lst.Add(new SelectListItem
                {
                    Text = (item as Enum).DisplayName(),
                    Value = Convert.ToInt32(item as Enum).ToString()
                });
            }
            return lst;
        }


        /// <summary>
        /// Same as the Dictionary and User branches of ColumnSelectList, but without reducing an
        /// entity to its Id.
        /// </summary>
        [Obsolete]
        public SelectList? DictionarySelectList(DirectoryColumn column)
        {
            return new SelectList(column.DictionarySelect, "Id", "Name");
        }

        [Obsolete]
        public SelectList? DictionarySelectList(DirectoryColumn column, object? selectedValue)
        {
            return new SelectList(column.DictionarySelect, "Id", "Name", selectedValue);
        }

        [Obsolete]
        public SelectList? UserSelectList(DirectoryColumn column)
        {
            return new SelectList(column.DictionaryUsers, "Id", "FullName");
        }

        [Obsolete]
        public SelectList? UserSelectList(DirectoryColumn column, object? selectedValue)
        {
            return new SelectList(column.DictionaryUsers, "Id", "FullName",selectedValue);
        }

        /// <summary>
        /// The search filter runs in memory after each item is loaded, so the whole Query result is
        /// read whatever the search text. Every column is read the same way, by property name,
        /// since the switch has only a default branch.
        /// </summary>
        public void LoadData(string? search)
        {
            foreach (var item in Query)
            {
                var mapping = new Dictionary<string, object?>();
                mapping[ColumnId] = item.GetPropertyValue(ColumnId);

                foreach (var column in Columns)
                {
                    switch (column.ColumnType)
                    {
                        default:
                            mapping[column.Name] = item.GetPropertyValue(column.Name);
                            break;
                    }
                }

                if (InSearchArea(mapping, search))
                {
                    Data.Add(mapping);
                }
            }
        }

        /// <summary>
        /// An empty or null search keeps every row. Otherwise a row stays if any value's ToString
        /// contains the text, ignoring case, e.g. "abc" matches "xABCy". The Id is searched too,
        /// and null values are skipped.
        /// </summary>
        private bool InSearchArea(Dictionary<string, object?> row, string? search)
        {
            if (string.IsNullOrEmpty(search))
                return true;

            foreach (var item in row)
            {
                if (item.Value?.ToString()?.Contains(search, StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Every non-dictionary type passes the raw form string to the SetPropertyValue extension,
        /// so any conversion to the property type must happen there. Types with no case, such as
        /// Password, leave the property unchanged.
        /// </summary>
        public void BindForm<T>(T entry)
        {
            foreach (var column in Columns)
            {
                switch (column.ColumnType)
                {
                    case DirectoryColumnType.String:
                    case DirectoryColumnType.Text:
                        entry.SetPropertyValue(column.Name, Request.Form[column.Name].ToString());
                        break;
                    case DirectoryColumnType.Bool:
                    case DirectoryColumnType.Int:
                    case DirectoryColumnType.Decimal:
                    case DirectoryColumnType.Enum:
                        entry.SetPropertyValue(column.Name, Request.Form[column.Name].ToString());
                        break;
                    case DirectoryColumnType.Date:
                    case DirectoryColumnType.DateTime:
                        entry.SetPropertyValue(column.Name, Request.Form[column.Name].ToString());
                        break;
                    case DirectoryColumnType.Dictionary:
                        IDictionaryEntity? item = null;
                        // A missing field or text that is not a Guid leaves item null. A Guid that
                        // is not in DictionarySelect also gives null, so the reference is then set
                        // to null.
                        string relationId = Request.Form[column.Name];
                        if (Guid.TryParse(relationId, out Guid idRelation))
                        {
                            item = column.DictionarySelect.FirstOrDefault(r => r.Id == idRelation);
                        }
                        // Assigns the entity object itself through reflection, not a string.
                        _SetDictionaryValue(entry, column.Name, item);
                        break;
                    case DirectoryColumnType.User:
                        entry.SetPropertyValue(column.Name, Request.Form[column.Name].ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a public instance property by reflection and silently does nothing when no
        /// property has that name.
        /// </summary>
        public void _SetDictionaryValue<T>(T obj, string key, object value)
        {
            PropertyInfo prop = obj.GetType().GetProperty(key,
                                                       BindingFlags.Public |
                                                       BindingFlags.SetProperty |
                                                       BindingFlags.Instance);

            if (prop == null)
                return;

            prop.SetValue(obj, value);
        }

        /// <summary>
        /// A property whose type derives directly from DictionaryEntry gets the object as is; any
        /// other property gets value's string through the KeyValuePair overload of
        /// SetPropertyValue.
        /// </summary>
        public void _SetPropertyValue<T>(T obj, string key, object value)
        {
            PropertyInfo prop = obj.GetType().GetProperty(key,
                                                BindingFlags.Public |
                                                BindingFlags.SetProperty |
                                                BindingFlags.Instance);

            if (prop == null)
                return;

            if (prop.PropertyType.BaseType == typeof(DictionaryEntry))
            {
                prop.SetValue(obj, value);
                return;
            }

            obj.SetPropertyValue(new KeyValuePair<string, StringValues>(key, value.ToString()));
        }


    }

    /// <summary>
    /// Each known name builds a grid with its columns, a Query that hides soft-deleted rows
    /// (matching the default soft delete) and OnReadEntry and OnCreate callbacks.
    /// </summary>
    public static class DirectoryGridFactory
    {
        public static DirectoryGrid? CreateGrid(AppDbContext _context, HttpRequest _request, string Name)
        {
            DirectoryGrid? grid = null;
            switch (Name)
            {
                case "DbConnectors":
                    {
                        grid = new DirectoryGrid(_context, _request).AddColumn("Name", "Название", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddColumnEnum("Driver", "Драйвер", typeof(SourceDriver), DirectoryColumnFlags.Mandatory).AddColumn("ConnectionString", "Строка подключения к СУБД", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddColumn("Password", "Пароль", DirectoryColumnType.Password);
                        grid.Name = Name;
                        grid.Title = "Connections";
                        grid.Query = _context.SourceConnectors.Where(r => !r.IsDeleted);

                        // The lookup has no IsDeleted filter, so an already soft-deleted Id still
                        // loads and can be edited or deleted again.
                        grid.OnReadEntry = new DirectoryGrid.EntryReadAction((DirectoryGrid grid, Guid id) =>
                        {
                            return grid.Context.SourceConnectors?.FirstOrDefault(r => r.Id == id);
                        });

                        // Binds the posted form onto a new entity, adds it and saves; the Id is
                        // not set here.
                        grid.OnCreate = new DirectoryGrid.EntryCreateAction((DirectoryGrid grid) =>
                        {
                            var entry = new SourceConnector();
                            grid.BindForm(entry);
                            grid.Context.Add(entry);
                            grid.Context.SaveChanges();
                        });
                    }
                    break;
                case "DbInfobases":
                    {
                        // Only connectors that are not deleted are offered, and BindForm searches
                        // that same set, so posting a deleted connector's Id clears the link.
                        grid = new DirectoryGrid(_context, _request).AddColumn("Name", "Название", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddDictionary("Connector", "Подключение", _context.SourceConnectors.Where(r => !r.IsDeleted));
                        grid.Name = Name;
                        grid.Title = "Sources";
                        // Including Connector loads the related entity, so the Connector column
                        // value read by LoadData is filled.
                        grid.Query = _context.Sources.Include(r => r.Connector).Where(r => !r.IsDeleted);

                        grid.OnReadEntry = new DirectoryGrid.EntryReadAction((DirectoryGrid grid, Guid id) =>
                        {
                            // Includes Connector here as well, so the entry passed to BindForm
                            // during an update has the reference loaded.
                            return grid.Context.Sources.Include(r=>r.Connector).FirstOrDefault(r => r.Id == id);
                        });

                        grid.OnCreate = new DirectoryGrid.EntryCreateAction((DirectoryGrid grid) =>
                        {
                            var entry = new Source();
                            grid.BindForm(entry);
                            grid.Context.Add(entry);
                            grid.Context.SaveChanges();
                        });
                    }
                    break;
                case "SourceQueries":
                    {
                        // The HiddenInTable flags are only stored on the columns; they have no
                        // effect inside this class.
                        grid = new DirectoryGrid(_context, _request).AddColumn("Name", "Название", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddDictionary("Source", "Источник", _context.Sources.Where(r => !r.IsDeleted))
                                                                    .AddColumn("KeyField", "Поле ключа", DirectoryColumnType.String, DirectoryColumnFlags.HiddenInTable)
                                                                    .AddColumn("ValueField", "Поле значения", DirectoryColumnType.String, DirectoryColumnFlags.HiddenInTable)
                                                                    .AddColumn("Text", "Текст запроса", DirectoryColumnType.Text, DirectoryColumnFlags.HiddenInTable); ;
                        grid.Name = Name;
                        grid.Title = "Queries";
                        // Source is included so the Source column value is loaded for each row.
                        grid.Query = _context.SourceQueries.Include(r=>r.Attrs).Include(r=>r.Source).Where(r => !r.IsDeleted);

                        grid.OnReadEntry = new DirectoryGrid.EntryReadAction((DirectoryGrid grid, Guid id) =>
                        {
                            return grid.Context.SourceQueries.Include(r => r.Attrs).Include(r => r.Source).FirstOrDefault(r => r.Id == id);
                        });

                        grid.OnCreate = new DirectoryGrid.EntryCreateAction((DirectoryGrid grid) =>
                        {
                            var entry = new SourceQuery();
                            grid.BindForm(entry);
                            grid.Context.Add(entry);
                            grid.Context.SaveChanges();
                        });
                    }
                    break;
                case "Dashboards":
                    {
                        // Number is declared as a String column and AutoRefreshSec as Int; both
                        // still receive the raw form string in BindForm.
                        grid = new DirectoryGrid(_context, _request).AddColumn("Name", "Название", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddColumn("Title", "Заголовок", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddColumn("Number", "Номер", DirectoryColumnType.String, DirectoryColumnFlags.Mandatory).AddColumn("Template", "Шаблон", DirectoryColumnType.String).AddColumn("Published", "Опубликован", DirectoryColumnType.Bool).AddColumn("AllowAnonymous", "Доступ без авторизации", DirectoryColumnType.Bool).AddColumn("Settings", "Конфигурационная настройка", DirectoryColumnType.Text, DirectoryColumnFlags.HiddenInTable).AddColumn("AutoRefreshSec", "Период обновления, сек", DirectoryColumnType.Int);
                        grid.Name = Name;
                        grid.Title = "Dashboards";
                        grid.Query = _context.Dashboards.Where(r => !r.IsDeleted);

                        grid.OnReadEntry = new DirectoryGrid.EntryReadAction((DirectoryGrid grid, Guid id) =>
                        {
                            return grid.Context.Dashboards.FirstOrDefault(r => r.Id == id);
                        });

                        grid.OnCreate = new DirectoryGrid.EntryCreateAction((DirectoryGrid grid) =>
                        {
                            var entry = new Dashboard();
                            grid.BindForm(entry);
                            grid.Context.Add(entry);
                            grid.Context.SaveChanges();
                        });
                    }
                    break;
            }
            // Null when the name matches no case.
            return grid;
        }
    }
}
