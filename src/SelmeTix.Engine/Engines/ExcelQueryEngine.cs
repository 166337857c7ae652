/*
 * Loads the first worksheet of a workbook file into a DataTable named after the sheet, with the
 * first used row as column names and every cell value stored as text. A missing file or a workbook
 * without worksheets yields null, and an optional row limit stops reading early.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using ClosedXML.Excel;
using System.Data;

namespace SelmeTix.Engine.Engines;

public class ExcelQueryEngine : IProviderQueryEngine
{
    public DataTable DataTable(SourceQuery query)
    {
        return DataTable(query, null);
    }

    public DataTable DataTable(SourceQuery query, AiDbTableOptions? options)
    {
        var path = Path.Combine(query.Source.Connector.Path.Trim().ParsePath(), query.FileName.Trim());
        if (!File.Exists(path)) return null!;

        DataSet result = new DataSet();
        using (var workbook = new XLWorkbook(path))
        {
            var ws = workbook.Worksheets.FirstOrDefault();
            if (ws == null) return null!;

            var dt = new DataTable(ws.Name);

            // Only used header cells become columns; each reads the cells below its own header cell.
            var header = ws.FirstRowUsed()?.CellsUsed().ToList();
            header?.ForEach(x => dt.Columns.Add(x.Value.ToString()));


            foreach (var row in ws.RowsUsed().Skip(1))
            {
                var r = dt.NewRow();
                for (var i = 0; i < dt.Columns.Count; i++)
                {
                    // Header cells are matched by position, so with headers in columns A and C,
                    // the table's second column reads each row's column C.
                    r[i] = row.Cell(header![i].Address.ColumnNumber).Value.ToString();
                }

                dt.Rows.Add(r);
                if (options != null && options.MaxRow != 0 && dt.Rows.Count >= options?.MaxRow)
                    break;
            }

            result.Tables.Add(dt);
        }

        return result.Tables[0];
    }
}
