using Microsoft.EntityFrameworkCore.Storage;
using System.Data.Common;

namespace SelmeTix.WebAdmin.Tools
{
    /// <summary>
    /// A tabular result whose rows hold values by position. It does not check that a row's length
    /// matches Columns.
    /// </summary>
    public class Grid
    {
        public GridColumns Columns;
        public GridRows Rows;

        public string Select;

        public Grid()
        {
            Columns = new GridColumns();
            Rows = new GridRows();
        }

    }

    public class GridColumns : List<GridColumn>
    {
        /// <summary>
        /// The column type defaults to Text. The added column is returned so the caller can set
        /// more on it.
        /// </summary>
        public GridColumn Add(string Name, string Title)
        {
            return Add(Name, Title, GridColumnType.Text);
        }

        public GridColumn Add(string Name, string Title, GridColumnType Type)
        {
            var col = new GridColumn { Name = Name, Title = Title, Type = Type };
            base.Add(col);
            return col;
        }
    }

    public class GridColumn
    {
        public string Name { get; set; }

        public GridColumnType Type { get; set; }

        public string Title { get; set; }

        public object Value;
    }

    public class GridRows : List<GridRow>
    {
    }

    public class GridRow : List<object>
    {
        /// <summary>
        /// Copies the reader's current record by ordinal, so Read() must have returned true first.
        /// Database nulls stay as DBNull.Value.
        /// </summary>
        public GridRow(DbDataReader x)
        {
            for (var i = 0; i < x.FieldCount; i++)
            {
                Add(x[i]);
            }
        }


        /// <summary>
        /// Copies references into a new list, so later changes to the source collection do not
        /// reach the row.
        /// </summary>
        public GridRow(string[] x)
        {
            for (var i = 0; i < x.Length; i++)
            {
                Add(x[i]);
            }
        }

        public GridRow(List<object> x)
        {
            for (var i = 0; i < x.Count(); i++)
            {
                Add(x[i]);
            }
        }
    }
}
