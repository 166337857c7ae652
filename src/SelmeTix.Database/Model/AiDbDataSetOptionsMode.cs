/*
 * Modes for dataset options; Default is the zero value.
 */
namespace SelmeTix.Database.Model
{
    public enum AiDbDataSetOptionsMode
    {
        Default,
        Clone,
        Empty,
    }
}
