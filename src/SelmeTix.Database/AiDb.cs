using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Data;

namespace SelmeTix.Database
{
    /// <summary>
    /// The in-memory store: loaded query tables kept by name with the options and time they were
    /// loaded with.
    /// </summary>
    public class AiDb : IAiDb
    {
        public ILogger logger { get; set; } = new AiDbLogger();

        public AiDbTableCollection Tables { get; set; } = new AiDbTableCollection();

        public bool HasTable(string name)
        {
            return Tables.ContainsKey(name);
        }

        /// <summary>
        /// True only for a table loaded with the same MaxRow and SchemeMode and younger than LifeTime.
        /// </summary>
        public bool HasTable(string name, TimeSpan LifeTime, AiDbTableOptions options = null)
        {
            options ??= new AiDbTableOptions();
            return Tables.TryGetValue(name, out var table)
                && table.Options.MaxRow == options.MaxRow
                && table.Options.SchemeMode == options.SchemeMode
                && table.Created.Add(LifeTime) > DateTime.Now;
        }

        public AiDbTable SetTable(string name, AiDbTable table)
        {
            Tables[name] = table;
            return table;
        }

        public AiDbTable LoadTable(string name, DataTable datatable,
            AiDbDataSetScheme scheme, AiDbTableOptions options = null)
        {
            datatable.TableName = name;
            return new AiDbTable(this, name, datatable, scheme, options ?? new AiDbTableOptions());
        }
    }
}
