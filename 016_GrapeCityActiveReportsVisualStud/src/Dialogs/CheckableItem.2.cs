/*
 * Pairs a convertible project item with a checkbox state for a selection list; the display name is
 * read once and each item starts checked.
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

        public bool IsChecked { get; set; } = true;

        public IConvertableProjectItem Item { get; }
    }
}
