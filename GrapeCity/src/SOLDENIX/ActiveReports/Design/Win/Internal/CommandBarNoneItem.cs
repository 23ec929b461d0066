/*
 * An item with the text "None" whose Shortcut starts as Keys.None and can be set.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class CommandBarNoneItem : CommandBarItem
    {
        public CommandBarNoneItem()
            : base("None")
        {
            Shortcut = Keys.None;
        }
        public Keys Shortcut { get; set; }
    }
}
