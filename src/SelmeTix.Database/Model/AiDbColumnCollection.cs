using System.Collections.Generic;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// The columns a caller asks of a dataset, e.g. one per widget item.
    /// </summary>
    public class AiDbColumnCollection : List<AiDbColumn>
    {
    }
}
