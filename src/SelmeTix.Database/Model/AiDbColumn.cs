using System;
using System.Data;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// A column of a dataset scheme: its query attribute, role, value type and how it aggregates.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name = {Name}")]
    public class AiDbColumn
    {
        public Guid QueryId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public AiDbColumnType ColumnType { get; set; }
        public AiDbType DbType { get; set; }
        public Guid? MeasureId { get; set; }
        public bool IsCalculated { get; set; }
        public AiDbFormulaContainer FormulaContainer { get; set; }
        public AiDbColumnAggrFunction AggrFunction { get; set; }

        /// <summary>
        /// A DataColumn of the CLR type of DbType; Unknown holds any value.
        /// </summary>
        public DataColumn GetColumn()
        {
            return GetColumn(DbType switch
            {
                AiDbType.Integer => typeof(int),
                AiDbType.String => typeof(string),
                AiDbType.Double => typeof(double),
                AiDbType.Date or AiDbType.DateTime => typeof(DateTime),
                _ => typeof(object),
            });
        }

        public DataColumn GetColumn(Type type)
        {
            return new DataColumn(Name, type) { Caption = Title ?? Name };
        }
    }
}
