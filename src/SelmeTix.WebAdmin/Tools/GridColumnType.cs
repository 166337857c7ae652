namespace SelmeTix.Tools
{
    /// <summary>
    /// How a Grid column shows its values.
    /// </summary>
    public enum GridColumnType
    {
        Text,
    }
}
