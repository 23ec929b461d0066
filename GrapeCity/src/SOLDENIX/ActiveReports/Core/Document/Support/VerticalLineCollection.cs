/*
 * Holds VerticalLine items in a DumpableList with an initial capacity.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
    internal class VerticalLineCollection : DumpableList<VerticalLine>
    {
        public VerticalLineCollection(int capacity) : base(capacity)
        {
        }
    }
}
