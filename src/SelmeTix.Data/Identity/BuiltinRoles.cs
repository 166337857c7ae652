/*
 * Names the three built-in roles; nameof makes each value equal its constant's identifier, e.g.
 * Analyst is "Analyst".
 */
namespace SelmeTix.Data.Identity;

public static class BuiltinRoles
{
    public const string Administrator = nameof(Administrator);
    public const string Analyst = nameof(Analyst);
    public const string User = nameof(User);

    /// <summary>
    /// Builds a new array on every call, so changing the result does not affect later callers.
    /// </summary>
    public static string[] Roles
    {
        get {
            return new string[] { Administrator, Analyst, User };
        }
    }
}
