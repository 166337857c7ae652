using System.Collections.Concurrent;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// Tables by name; shared by every request, so it is safe to read while a table is stored.
    /// </summary>
    public class AiDbTableCollection : ConcurrentDictionary<string, AiDbTable>
    {
    }
}
