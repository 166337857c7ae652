/*
 * Reads a delimited text file into a DataTable, taking column names from the first line and typing
 * fields from the query's column attributes. The path joins the connector path, with placeholders
 * expanded by ParsePath, to the query's file name, and the connector's code page chooses the
 * encoding. Each later line becomes one row until an optional row limit is reached.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using Ralvelor.ServiceKit.Helpers;
using System.Data;
using System.Globalization;
using System.Text;

namespace SelmeTix.Engine.Engines;

public class CsvQueryEngine : IProviderQueryEngine
{
    public DataTable DataTable(SourceQuery query)
    {
        return DataTable(query, null);
    }

    public DataTable DataTable(SourceQuery query, AiDbTableOptions? options)
    {
        var path = Path.Combine(query.Source.Connector.Path.Trim().ParsePath(), query.FileName.Trim());
        // A missing file yields null rather than an exception.
        if (!File.Exists(path)) return null!;


        Encoding encoding = Encoding.UTF8;
        if (!string.IsNullOrEmpty(query.Source.Connector.CodePage))
        {
            try
            {
                // Code pages such as 1251 come from the code pages provider on .NET.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                // A numeric code page is looked up by number and any other text by name; if the
                // lookup fails, the catch keeps UTF-8.
                if (int.TryParse(query.Source.Connector.CodePage, out var cp))
                    encoding = Encoding.GetEncoding(cp);
                else
                    encoding = Encoding.GetEncoding(query.Source.Connector.CodePage);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        var dataTable = new DataTable();

        using (StreamReader sr = new StreamReader(path, encoding))
        {
            // An empty file gives a table without columns or rows.
            var columns = sr.ReadLine()?.Split(query.Source.Connector.Separator) ?? [];
            // Columns get the default string type, and a repeated header name makes Columns.Add
            // throw.
            foreach (var c in columns) dataTable.Columns.Add(c); //column

            while (!sr.EndOfStream)
            {
                var fields = sr.ReadLine()!.Split(query.Source.Connector.Separator);
                var dr = dataTable.NewRow();

                // A line with fewer fields than the header, such as a blank one, leaves the rest DBNull.
                for (int i = 0; i < columns.Length && i < fields.Length; i++)
                {
                    // A column without a matching attribute gets Unknown and keeps its raw text in
                    // the default branch.
                    var type = _columnType(query, columns[i]);

                    switch (type)
                    {
                        case AiDbType.Date:
                        case AiDbType.DateTime:
                            try
                            {
                                // The pattern is the attribute's transformation rule, or
                                // yyyy-MM-dd when there is no attribute or rule; text that doesn't
                                // match is stored as is.
                                var pattern = _columnAttr(query, columns[i])?.TransformationRule?.IfNull("yyyy-MM-dd") ??
                                              "yyyy-MM-dd";
                                dr[i] = DateTime.ParseExact(fields[i], pattern, CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            {
                                dr[i] = fields[i];
                            }

                            break;
                        case AiDbType.Integer:
                            {
                                // Unparsable text leaves the cell DBNull.
                                if (int.TryParse(fields[i], out var val))
                                    dr[i] = val;
                                break;
                            }
                        case AiDbType.Double:
                            {
                                if (double.TryParse(fields[i], out var val))
                                {
                                    dr[i] = val;
                                    break;
                                }

                                // This fallback runs when the current culture rejects the text; if
                                // it also fails, the cell stays DBNull.
                                if (double.TryParse(fields[i], NumberStyles.Any, CultureInfo.InvariantCulture, out var invariantValue))
                                    dr[i] = invariantValue;
                                break;
                            }
                        default:
                            dr[i] = fields[i] ?? "";
                            break;
                    }
                }

                dataTable.Rows.Add(dr);
                // A MaxRow of zero means no limit; with MaxRow 5, reading ends right after the
                // fifth row.
                if (options != null && options.MaxRow != 0 && dataTable.Rows.Count >= options?.MaxRow)
                    break;
            }
        }

        return dataTable;
    }

    private SourceQueryAttr? _columnAttr(SourceQuery query, string? columnname)
    {
        // Only undeleted attributes count and the first match wins; for query Sales and column
        // Price the name sought is Sales.Price.
        return query?.Attrs?.FirstOrDefault(r => r.IsDeleted == false && r.Name == query.Name + "." + columnname);
    }

    private AiDbType _columnType(SourceQuery query, string? columnname)
    {
        var column = _columnAttr(query, columnname);
        return column == null ? AiDbType.Unknown : column!.DataType;
    }
}
