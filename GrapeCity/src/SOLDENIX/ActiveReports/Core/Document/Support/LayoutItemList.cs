/*
 * A DumpableList of HorizontalLine items, created with a starting capacity.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
    internal class LayoutItemList : DumpableList<HorizontalLine>
    {
        public LayoutItemList(int capacity)
            : base(capacity)
        {
        }
    }
}
