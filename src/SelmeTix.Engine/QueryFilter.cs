/*
 * Decides whether a DataRow passes a list of conditions, each naming a column, a comparison kind
 * and one or more values. Conditions combine with AND: the first failing condition rejects the
 * row. A condition whose column is missing from the row's table is skipped, so an empty list
 * accepts every row.
 */
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Helpers;
using System.Data;

namespace SelmeTix.Engine;

public class QueryFilter
{
    private readonly SourceQuery _source;
    public List<Condition> Conditions = new List<Condition>();

    public QueryFilter(SourceQuery source)
    {
        _source = source;

    }
    public bool IsTrue(DataRow item)
    {
        foreach (var condition in Conditions)
        {
            if (!item.Table.Columns.Contains(condition.Key))
                continue;

            switch (condition.ConditionType)
            {
                case ConditionType.LessThanOrEqual:
                    // The ordering kinds need the row's compare string to satisfy every value,
                    // ignoring case. With GreaterThan and values b and d, a row whose compare
                    // string is c fails. An empty value list passes.
                    if (condition.Values.All(r => string.Compare(item.AsStringForCompare(condition.Key), r, true) <= 0) == false)
                        return false;
                    break;
                case ConditionType.LessThan:
                    if (condition.Values.All(r => string.Compare(item.AsStringForCompare(condition.Key), r, true) < 0) == false)
                        return false;
                    break;
                case ConditionType.GreaterThanOrEqual:
                    if (condition.Values.All(r => string.Compare(item.AsStringForCompare(condition.Key), r, true) >= 0) == false)
                        return false;
                    break;
                case ConditionType.GreaterThan:
                    if (condition.Values.All(r => string.Compare(item.AsStringForCompare(condition.Key), r, true) > 0) == false)
                        return false;
                    break;

                case ConditionType.Contains:
                    // Contains and StartWith need only one value to match, ignoring case, so an
                    // empty value list rejects the row.
                    if (condition.Values.Any(r => item.AsString(condition.Key).Contains(r, StringComparison.InvariantCultureIgnoreCase)) == false)
                        return false;
                    break;

                case ConditionType.StartWith:
                    if (condition.Values.Any(r => item.AsString(condition.Key).StartsWith(r, StringComparison.InvariantCultureIgnoreCase)) == false)
                        return false;
                    break;
                // Equal, also used for unknown kinds, needs an exact, case-sensitive match with
                // one of the values, and a null from AsString counts as an empty string.
                case ConditionType.Equal:
                default:
                    if (condition.Values.Contains(item.AsString(condition.Key) ?? "") == false)
                        return false;
                    break;
            }
        }

        return true;
    }

    public enum ConditionType
    {
        Equal,
        Contains,
        StartWith,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual
    }

    public class Condition
    {
        public ConditionType ConditionType;
        public string Key = "";
        public List<string> Values = new List<string>();
    }
}
