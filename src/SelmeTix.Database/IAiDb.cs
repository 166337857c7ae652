/*
 * Declares the contract for a database that keeps named AiDbTable objects in a Tables collection,
 * checks for them by name, and adds them from a built table or from a DataTable plus scheme.
 */
using SelmeTix.Database.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Data;

namespace SelmeTix.Database
{
    public interface IAiDb
    {
        public ILogger logger { get; set; }

        public AiDbTableCollection Tables { get; set; }

        public bool HasTable(string name);
        public bool HasTable(string name, TimeSpan LifeTime, AiDbTableOptions options = null);

        public AiDbTable SetTable(string name, AiDbTable table);
        public AiDbTable LoadTable(string name, DataTable datatable,
            AiDbDataSetScheme scheme, AiDbTableOptions options = null);
    }
}
