/*
 * Stores and fetches data sets per query and filter pair, and clears them all.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;

namespace SelmeTix.Engine;

public interface IQueryEngineCache
{
    IAiDbDataSet Get(SourceQuery query, QueryFilter filter);
    void Save(SourceQuery query, QueryFilter filter, IAiDbDataSet dataset);
    void ClearCache();
}
