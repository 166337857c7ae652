/*
 * Holds what the manager needs to start, find, stop and open one web application.
 */
namespace SelmeTix.WinAgent
{
    internal class SelmeTixApplication
    {
        internal int Port { get; set; }
        internal string ProcessName { get; set; } = "";
        internal string Folder { get; set; } = "";
        internal string Info { get; set; } = "";
    }
}
