/*
 * Describes one column of a directory grid and turns cell values into display text. The flag
 * checks each test one bit of ColumnFlags. DictionarySelectValue resolves a value to a name and
 * loads the dictionary query into memory once per column.
 */
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelmeTix.WebAdmin.ViewModels.Directory
{
    public class DirectoryColumn
    {

        readonly DirectoryGrid Grid;
        /// <summary>
        /// Filled on the first Guid lookup and never refreshed, so later changes to
        /// DictionarySelect or its data are not seen by this column.
        /// </summary>
        List<IDictionaryEntity> _dictionaryCache = null;
        public DirectoryColumn(DirectoryGrid Grid)
        {
            this.Grid = Grid;
        }
        public string Name { get; set; }

        public string Title { get; set; }

        public DirectoryColumnType ColumnType { get; set; }
        public Type EnumType { get; set; }


        public DirectoryColumnFlags ColumnFlags { get; set; }

        public IQueryable<IDictionaryEntity> DictionarySelect { get; set; }


        public IQueryable<AppUser> DictionaryUsers { get; set; }


        /// <summary>
        /// A nonzero AND test: with ReadOnly | Mandatory set, IsReadonly and IsMandatory return
        /// true and HiddenInTable returns false.
        /// </summary>
        public bool IsReadonly()
        {
            return (ColumnFlags & DirectoryColumnFlags.ReadOnly) > 0;
        }

        public bool IsMandatory()
        {
            return (ColumnFlags & DirectoryColumnFlags.Mandatory) > 0;
        }

        public bool HiddenInTable()
        {
            return (ColumnFlags & DirectoryColumnFlags.HiddenInTable) > 0;
        }

        /// <summary>
        /// Checks run in order. A dictionary entity gives its Name and a user gives its FullName. A
        /// Guid, or Guid text, in a Dictionary column gives the Name of the matching cached entry.
        /// Anything else, including null or an unknown id, gives an empty string.
        /// </summary>
        public string DictionarySelectValue(object keyvalue)
        {
            if (keyvalue is IDictionaryEntity)
            {
                return (keyvalue as IDictionaryEntity)?.Name ?? "";
            }

            if (keyvalue is AppUser)
            {
                return (keyvalue as AppUser)?.FullName ?? "";
            }

            if (ColumnType == DirectoryColumnType.Dictionary && DictionarySelect != null && keyvalue != null && Guid.TryParse(keyvalue.ToString(), out Guid id))
            {
                if(_dictionaryCache == null)
                {
                    _dictionaryCache = DictionarySelect.ToList();
                }

                var key = _dictionaryCache.FirstOrDefault(r => r.Id == id);

                return key?.Name ?? "";
            }            
            return "";
        }
    }
}
