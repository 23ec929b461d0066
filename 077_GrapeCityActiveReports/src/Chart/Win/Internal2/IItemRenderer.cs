/*
 * Draws list items into bounds by index and selection state and reacts when an item is picked;
 * also declares event signatures carrying GridSizeEventArgs, plain EventArgs or a template object.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
    using System;
    using System.Drawing;

    internal interface IItemRenderer
    {
        void DrawItem(Graphics g, Rectangle bounds, int index, bool selected);

        void Picked();
    }

    internal delegate void ItemPickedHandler(object sender, GridSizeEventArgs e);

    internal delegate void ItemActionHandler(object sender, GridSizeEventArgs e);

    internal delegate void SimpleEventHandler(object sender, EventArgs e);

    internal delegate void TemplateSelectedHandler(object sender, Object templateObject);
}
