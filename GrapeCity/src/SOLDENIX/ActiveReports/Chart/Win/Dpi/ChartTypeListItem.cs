/*
 * Pairs a list item with an index into an image list; it displays as the wrapped item's text.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi;

internal sealed class ChartTypeListItem
{
    public readonly object Item;

    public readonly int ImageIndex;

    public ChartTypeListItem(object item, int imageIndex)
    {
        Item = item;
        ImageIndex = imageIndex;
    }

    /// <summary>
    /// A null Item shows as empty text instead of throwing.
    /// </summary>
    public override string ToString()
    {
        if (Item != null)
        {
            return Item.ToString();
        }
        return string.Empty;
    }
}
