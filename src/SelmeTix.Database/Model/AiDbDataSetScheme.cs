using System.Collections.Generic;

namespace SelmeTix.Database.Model
{
    /// <summary>
    /// The columns of a dataset, named after its query.
    /// </summary>
    public class AiDbDataSetScheme : List<AiDbColumn>
    {
        public string Name { get; set; }

        public AiDbDataSetScheme(string name)
        {
            Name = name;
        }

        public AiDbDataSetScheme(string name, IEnumerable<AiDbColumn> columns) : base(columns)
        {
            Name = name;
        }
    }
}
