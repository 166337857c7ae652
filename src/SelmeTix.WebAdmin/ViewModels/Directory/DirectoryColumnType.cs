namespace SelmeTix.WebAdmin.ViewModels.Directory
{
    /// <summary>
    /// How a directory column is shown and bound.
    /// </summary>
    public enum DirectoryColumnType
    {
        String,
        Text,
        Int,
        Decimal,
        Bool,
        Date,
        DateTime,
        Enum,
        Dictionary,
        User,
        Password,
    }

    [Flags]
    public enum DirectoryColumnFlags
    {
        Default = 0,
        ReadOnly = 1,
        Mandatory = 2,
        HiddenInTable = 4,
    }
}
