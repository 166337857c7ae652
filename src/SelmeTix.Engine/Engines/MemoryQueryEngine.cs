/*
 * Builds a DataTable from the query's Data text, a JSON array of string arrays whose first array
 * names the columns and whose other arrays are rows. Text that is empty, or that holds fewer than
 * two arrays, yields null.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using System.Data;
using System.Text.Json;

namespace SelmeTix.Engine.Engines;

public class MemoryQueryEngine : IProviderQueryEngine
{
    public DataTable DataTable(SourceQuery query)
    {
        return DataTable(query, null);
    }

    public DataTable DataTable(SourceQuery query, AiDbTableOptions? options)
    {
        if (string.IsNullOrEmpty(query.Data)) return null!;

        var dataTable = new DataTable();
        var data = JsonSerializer.Deserialize<List<List<string>>>(query.Data);

        if (data == null || data.Count <= 1) return null!;

        for (int i = 0; i < data[0].Count; i++)
        {
            var columnName = data[0][i] ?? "";
            // Null or empty names become column_ plus their index, so [["a",""],["1","2"]] gives
            // columns a and column_1.
            if (string.IsNullOrEmpty(columnName)) columnName = $"column_{i}";
            dataTable.Columns.Add(columnName);
        }

        for (int i = 1; i < data.Count; i++)
        {
            var newRow = dataTable.NewRow();
            // A row shorter than the header leaves its last cells DBNull; a longer one makes the
            // indexer throw.
            for (int j = 0; j < data[i].Count; j++)
            {
                newRow[j] = data[i][j];
            }
            dataTable.Rows.Add(newRow);
            if (options != null && options.MaxRow != 0 && dataTable.Rows.Count >= options?.MaxRow)
                break;
        }

        return dataTable;
    }
}
