/*
 * Ways a table scheme's columns can be chosen; ColumnsFromQuery is the default zero value.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Database.Model
{
    public enum AiDbTableSchemeMode
    {
        ColumnsFromQuery,
        OnlyDbColumns,
        Recalculated,
    }
}
