/*
 * Supplies a provider engine that returns null for every query and ignores the options, so callers
 * get no table.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using System.Data;

namespace SelmeTix.Engine.Engines;

public class EmptyQueryEngine : IProviderQueryEngine
{
    public DataTable DataTable(SourceQuery query)
    {
        return DataTable(query, null);
    }

    public DataTable DataTable(SourceQuery query, AiDbTableOptions options)
    {
        return null!;
    }
}
