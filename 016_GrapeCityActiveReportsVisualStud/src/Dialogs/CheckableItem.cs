/*
 * Wraps a convertible project item for a selectable list. The display name is read once when the
 * item is built, and the check flag starts true.
 */
using GrapeCity.ActiveReports.VisualStudio.Converter;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
    internal sealed class CheckableItem
    {
        public CheckableItem(IConvertableProjectItem item)
        {
            Item = item;
            DisplayName = item.GetDisplayName();
        }

        public string DisplayName { get; }
        public IConvertableProjectItem Item { get; }
        public bool IsChecked { get; set; } = true;
    }
}
