namespace SelmeTix.WebAdmin.Tools
{
    /// <summary>
    /// How a Grid column shows its values.
    /// </summary>
    public enum GridColumnType
    {
        Text,
    }
}
