/*
 * Runs the query text on SQL Server through SqlClient and returns the first table a data adapter
 * fills. The {password} placeholder in the connector's connection string is replaced by its
 * password before opening, and failures are rethrown unchanged.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using System.Data;
using System.Data.SqlClient;

namespace SelmeTix.Engine.Engines;

public class SQLQueryEngine : IProviderQueryEngine
{
    public DataTable DataTable(SourceQuery query)
    {
        return DataTable(query, null);
    }

    public DataTable DataTable(SourceQuery query, AiDbTableOptions? options)
    {
        using (var connection = new SqlConnection())
        {
            try
            {
                connection.ConnectionString = query.Source.Connector.ConnectionString
                    .Replace("{password}", query.Source.Connector.Password);
                connection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter(query.Text, connection);
                DataSet dataSet = new DataSet();

                // Without options every row is read; otherwise at most MaxRow rows are read, where
                // zero also means all rows.
                if (options == null)
                    adapter.Fill(dataSet);
                else
                    adapter.Fill(dataSet, 0, options?.MaxRow ?? 0, "Table");

                return dataSet.Tables[0];
            }
            catch (Exception ex)
            {
                throw;
            }

        }
    }
}
