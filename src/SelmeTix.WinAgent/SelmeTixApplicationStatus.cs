/*
 * Pairs a status text with the color that draws it in a tray menu label.
 */
using System.Drawing;

namespace SelmeTix.WinAgent
{
    internal class SelmeTixApplicationStatus
    {
        internal string Status { get; set; } = "";
        internal Color ForeColor { get; set; } = Color.Black;

    }
}
