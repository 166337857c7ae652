namespace SelmeTix.WinAgent.Properties
{
    /// <summary>
    /// The menu images. The art is not part of the sources, so each one is a blank 16x16 placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap play { get; } = new Bitmap(16, 16);
        internal static Bitmap handle_square { get; } = new Bitmap(16, 16);
        internal static Bitmap browser { get; } = new Bitmap(16, 16);
        internal static Bitmap book_open { get; } = new Bitmap(16, 16);
        internal static Bitmap link_cloud_sucess { get; } = new Bitmap(16, 16);
        internal static Bitmap circle_red { get; } = new Bitmap(16, 16);
        internal static Bitmap circle_green { get; } = new Bitmap(16, 16);
    }
}
