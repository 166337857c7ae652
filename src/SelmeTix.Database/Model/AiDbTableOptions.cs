namespace SelmeTix.Database.Model
{
    /// <summary>
    /// How a table is loaded: MaxRow 0 loads every row; FromCache allows a loaded table to be reused.
    /// </summary>
    public class AiDbTableOptions
    {
        public int MaxRow { get; set; } = 0;
        public bool FromCache { get; set; } = true;
        public AiDbTableSchemeMode SchemeMode { get; set; } = AiDbTableSchemeMode.ColumnsFromQuery;
    }
}
