/*
 * Declares the service that builds data sets for a stored query id, or for a query with its
 * columns, optional filter and row options; it also builds schemes and clears cached results.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;
using System.Data;

namespace SelmeTix.Engine;

public interface IQueryEngine
{
    IAiDbDataSet DataSet(Guid id,AiDbTableOptions? options=null);
    [Obsolete] IAiDbDataSet DataSet(List<Guid> ids);
    IAiDbDataSet DataSet(SourceQuery query, AiDbColumnCollection columns, QueryFilter filter = null, AiDbTableOptions? options=null);
    AiDbDataSetScheme DataSetScheme(SourceQuery query,  DataColumnCollection columns, AiDbTableOptions? options);
    void ClearCache();
}
