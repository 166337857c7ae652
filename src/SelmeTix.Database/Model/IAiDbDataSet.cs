/*
 * Declares a named, enumerable set of DataRow objects backed by a DataTable and an
 * AiDbDataSetScheme and linked to its IAiDb. Where, Union and GroupBy return IAiDbDataSet, so
 * calls can chain. OrderBy returns an ordered row sequence instead. FillMeasure and
 * IntersectDataColumns return nothing and act on the set itself.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Database.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SelmeTix.Database.Model
{
    public interface IAiDbDataSet : IEnumerable<DataRow>
    {
        IAiDb Database { get; }
        string Name { get; }
        DataTable DataTable { get; }
        AiDbDataSetScheme Scheme { get; }

        IAiDbDataSet Where(Func<DataRow, bool> predicate);
        IAiDbDataSet Union(IAiDbDataSet dataset);
        IAiDbDataSet GroupBy(AiDbColumnCollection columns);
        IOrderedEnumerable<DataRow> OrderBy(Dictionary<string, AiDbColumnSort> columns);
        
        object FindValue(object key);

        int Count { get; }

        bool IsNull();
        bool IsNullOrEmpty();
        void FillMeasure(AiDbColumn column, IAiDbDataSet measure);
        void IntersectDataColumns(AiDbColumnCollection columns);
    }
}
