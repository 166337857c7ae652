/*
 * Common contract for engines that turn a source query into a DataTable, optionally capped by row
 * options.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using System.Data;

namespace SelmeTix.Engine.Engines;

public interface IProviderQueryEngine
{
    DataTable DataTable(SourceQuery query);
    DataTable DataTable(SourceQuery query, AiDbTableOptions? options);
}
