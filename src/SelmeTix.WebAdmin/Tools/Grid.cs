/*
 * Holds a plain table: Grid pairs a column list with a row list, and each GridRow is a flat list
 * of cell values. Cells are copied in order from a reader's current record, a string array or an
 * object list. Nothing links a cell to a column except its position, so values must be added in
 * column order.
 */
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.Common;

namespace SelmeTix.WebAdmin.Tools
{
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
        /// Copies only the record the reader is on, so the caller must call Read first; database
        /// nulls are stored as the DBNull value the indexer returns.
        /// </summary>
        public GridRow(DbDataReader reader)
        {
            for (var i = 0; i < reader.FieldCount; i++)
            {
                Add(reader[i]);
            }
        }


        public GridRow(string[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                Add(values[i]);
            }
        }

        public GridRow(List<object> values)
        {
            for (var i = 0; i < values.Count(); i++)
            {
                Add(values[i]);
            }
        }
    }
}
