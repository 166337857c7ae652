using System;
using System.Data;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// A loaded query table: a dataset that knows its database, the options it was loaded with and
    /// when.
    /// </summary>
    public class AiDbTable : AiDbDataSet
    {
        public AiDbTableOptions Options { get; }
        public DateTime Created { get; } = DateTime.Now;

        public AiDbTable(IAiDb database, string name, DataTable datatable, AiDbDataSetScheme scheme, AiDbTableOptions options)
            : base(database, name, datatable, scheme)
        {
            Options = options;
        }
    }
}
